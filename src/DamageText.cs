using UnityEngine;
using TMPro;

/// <summary>
/// A pooled floating number for damage or healing. The spawner sets the text, places it and
/// activates it; it then rises for lifeTime seconds and goes back to the pool. Critical hits are
/// shown larger and in the critical colour.
/// </summary>
public class DamageText : MonoBehaviour
{
    public TextMeshProUGUI damageText;
    public Color normalColor = Color.white;
    public Color critColor = Color.red;
    public float critScale = 1.5f;
    public float lifeTime = 1f;
    public float riseSpeed = 1.5f;

    private ObjectPooler objectPooler;
    private Vector3 defaultScale = Vector3.one;
    private bool hasDefaultScale;
    private float lifeTimer;

    void Awake()
    {
        objectPooler = FindObjectOfType<ObjectPooler>();
    }

    void OnEnable()
    {
        // Reset on each enable because the object is reused from the pool.
        lifeTimer = lifeTime;
    }

    void Update()
    {
        transform.Translate(Vector3.up * riseSpeed * Time.deltaTime);

        if (lifeTimer > 0)
        {
            lifeTimer -= Time.deltaTime;
        }
        else
        {
            ReturnToPool();
        }
    }

    /// <summary>
    /// Called before the object is activated, so it finds its text itself rather than in Awake.
    /// </summary>
    public void SetTextDetails(string text, bool isCrit)
    {
        if (damageText == null)
        {
            damageText = GetComponentInChildren<TextMeshProUGUI>(true);
        }

        if (!hasDefaultScale)
        {
            hasDefaultScale = true;
            defaultScale = transform.localScale;
        }

        damageText.text = text;
        damageText.color = isCrit ? critColor : normalColor;
        transform.localScale = isCrit ? defaultScale * critScale : defaultScale;
    }

    void ReturnToPool()
    {
        if (objectPooler == null)
        {
            objectPooler = FindObjectOfType<ObjectPooler>();
        }

        if (objectPooler)
        {
            objectPooler.DestroyObject(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
