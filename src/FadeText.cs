/*
 * Moves the text upward while it faces the camera, fades it, and then destroys it.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeText : MonoBehaviour
{
    [SerializeField]
    float moveSpeed = 0.4f;
    float fadeOutSpeed = 1f;

    private Text fadeText;

    void Start()
    {
        fadeText = GetComponentInChildren<Text>();
    }

    /// <summary>
    /// Updates the Text Animation
    /// </summary>
    void LateUpdate()
    {
        transform.rotation = Camera.main.transform.rotation;
        transform.position += Vector3.up * moveSpeed * Time.deltaTime;

        // Each frame Lerp closes fadeOutSpeed × deltaTime of the gap, so alpha falls
        // geometrically. At 60 fps it takes about 137 frames, roughly 2.3 s, to reach 0.1.
        fadeText.color = Color.Lerp(fadeText.color, new Color(1, 0, 0, 0), fadeOutSpeed * Time.deltaTime);

        if (fadeText.color.a <= 0.1f)
        {
            Destroy(gameObject);
        }
    }


}
