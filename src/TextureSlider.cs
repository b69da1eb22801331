/*
 * Scrolls the main texture of this object's material sideways at a steady rate, in the direction
 * given by the sign of direction.
 */
using UnityEngine;

public class TextureSlider : MonoBehaviour
{
    float offset = 0;

    public float scrollSpeed = 0.015f;
    public int direction = -1;
    
    Renderer m_Renderer;

    // Use this for initialization
    void Start()
    {
        m_Renderer = GetComponent<Renderer>();
    }

    void FixedUpdate()
    {
        // The reset runs before the add, so offset can reach just over 1 for one step before it
        // wraps to 0; inside FixedUpdate Time.deltaTime gives the fixed timestep.
        if (offset >= 1)
        {
            offset = 0;
        }
        offset += Time.deltaTime * scrollSpeed;
        m_Renderer.material.SetTextureOffset("_MainTex", new Vector2(offset * direction, 0));
    }
}
