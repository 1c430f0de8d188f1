/*
 * Rotates this object, and the object found through a GuidReference, for as long as that reference
 * resolves. The target's Renderer is cached between frames.
 */
using UnityEngine;

public class TestCrossScene : MonoBehaviour
{
    public GuidReference crossSceneReference = new GuidReference();
    private Renderer cachedRenderer;

    private void Awake()
    {
        // When OnGuidRemoved fires, the cached Renderer is dropped, so the next object the
        // reference resolves to supplies a fresh one.
        crossSceneReference.OnGuidRemoved += ClearCache;
    }

    void Update()
    {
        if (crossSceneReference.gameObject != null)
        {
            transform.Rotate(new Vector3(0, 1, 0), 10.0f * Time.deltaTime);

            // 初回アクセス時にRendererを取得してキャッシュ
            if (cachedRenderer == null)
            {
                cachedRenderer = crossSceneReference.gameObject.GetComponent<Renderer>();
            }

            // キャッシュされたRendererがある場合に回転を適用
            if (cachedRenderer != null)
            {
                cachedRenderer.gameObject.transform.Rotate(new Vector3(0, 1, 0), 10.0f * Time.deltaTime, Space.World);
            }
        }
    }

    private void ClearCache()
    {
        cachedRenderer = null;
    }

    /// <summary>
    /// Reads the reference 10000 times and discards each result, which exercises the gameObject
    /// lookup.
    /// </summary>
    void TestPerformance()
    {
        for (int i = 0; i < 10000; i++)
        {
            var obj = crossSceneReference.gameObject;
        }
    }
}
