/*
 * Shows a short-lived attack-power popup: Spawn places it from a serialized position, sets the
 * text, gives its image a random tilt and a side colour, plays the animation, then destroys the
 * object.
 */
using DG.Tweening;
using EditorAttributes;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AttackPowerPopup : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI text;
    [SerializeField] Image image;
    RectTransform rectTransform;
    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    public async void Spawn(SpawnAttackPowerPopup data)
    {
        SetPosition(data);
        SetText(data);
        SetRandomImageRotation();
        SetImageColor(data.isPlayer);
        await Animate();
        Destroy();
    }
    void SetText(SpawnAttackPowerPopup data)
    {
        // A null text shows as empty.
        text.text = data.text ?? "";
    }

    void SetPosition(SpawnAttackPowerPopup data)
    {
        rectTransform.anchoredPosition = VectorStringSerializer.DeserializeVector3(data.position);
    }
    void SetRandomImageRotation()
    {
        // Tilts the image by a random angle between 30 and 160 degrees around z.
        image.transform.eulerAngles = new Vector3(0, 0, Random.Range(30f, 160f));
    }

    void SetImageColor(bool isPlayer)
    {
        image.color = isPlayer ? new Color32(0, 146, 255, 255) : new Color32(253, 73, 64, 255);
    }

    /// <summary>
    /// Timeline: the text grows for 450 ms, fades from 450 to 1350 ms, the image scales and fades
    /// from 900 ms, and the wait ends at 1900 ms, just before destruction.
    /// </summary>
    private async Task Animate()
    {
        text.transform.DOScale(1.25f, 0.45f);
        await Task.Delay(450);
        text.DOFade(0, 0.9f);
        await Task.Delay(450);
        image.transform.DOScale(1f, 0.65f);
        image.DOFade(0, 0.9f);
        await Task.Delay(1000);
    }

    public void Destroy()
    {
        Destroy(this.gameObject);
    }

    [ButtonField("Animate", "")]
    [SerializeField] private Void test;
}
