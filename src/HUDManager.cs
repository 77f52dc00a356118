/*
 * Keeps the HUD's child camera at the position of whichever camera Unity reports as current,
 * checking both cameras for null each frame.
 */
using UnityEngine;

public class HUDManager : MonoBehaviour 
{
    // Link HUD
    private Camera m_camera;

	void Awake () 
    {
        m_camera = GetComponentInChildren<Camera>();
	}
	
	void Start () 
    {
	
	}
	
	void Update () 
    {
        //move camera
        if (null != m_camera && null != Camera.current)
        {
            m_camera.transform.position = Camera.current.transform.position;
        }
	}
}
