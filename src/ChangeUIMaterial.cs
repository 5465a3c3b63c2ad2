/*
 * Swaps an Image's material to an assigned one, or back to none for Unity's default UI material.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeUIMaterial : MonoBehaviour
{
    public Image image;
    public Material newMaterial;

    public void ChangeToNewMaterial()
    {
        image.material = newMaterial;
    }

    public void ChangeToDefaul()
    {
        image.material = null;
    }
}
