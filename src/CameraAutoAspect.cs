/*
 * Each frame, including in the editor, scales the orthographic size by reference aspect over
 * screen aspect; at 16:9 reference on a 4:3 screen, zoom is 1.333, widening the view.
 */
using UnityEngine;
[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class CameraAutoAspect : MonoBehaviour
{
    private Camera m_Camera;
    public float m_ReferenceOrthographicSize = 1.0f;
    public float m_ReferenceAspect = 16.0f / 9;
    // Start is called before the first frame update
    void Start()
    {
        m_Camera = GetComponent<Camera>();
    }

    void LateUpdate()
    {
        float cameraAspect = (float)Screen.width / Screen.height;
        float zoom = m_ReferenceAspect / cameraAspect;
        m_Camera.orthographicSize = m_ReferenceOrthographicSize * zoom;
    }
}
