using UnityEngine;

/// <summary>
/// Marker placed on level objects that the King Slime's utilities look up with
/// EnemyBase.GetSearchTagHelpers. It holds no state; finding it is its whole job.
/// </summary>
public class SearchTagHelper : MonoBehaviour
{
}
