/*
 * Bakes a Gradient into a 256 by 1 texture when the component is enabled, hands it to a material
 * as _GradationTex, and puts that material on the object's UI Graphic or, if there is none, on its
 * Renderer. When isUseCopyMaterial is on, the material is a copy made once from m_useMaterial, so
 * other objects sharing that asset are not changed. The material the object had at enable time is
 * remembered and put back on disable.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// グラデーション画像を生成して貼るクラス
/// </summary>
public class GradationMap : MonoBehaviour
{
    #region インスペクタで設定する項目
        /// <summary>
        /// マテリアル(シェーダ)
        /// </summary>
    [SerializeField]
    Material m_useMaterial;

        /// <summary>
        /// グラデーション
        /// </summary>
    [SerializeField]
    Gradient m_gradient   = new Gradient();

        /// <summary>
        /// オブジェクト毎に固有のマテリアルを使用する
        /// </summary>
    [SerializeField,Tooltip("無効にすると同じマテリアルを使用しているオブジェクトに影響します")]
    bool isUseCopyMaterial = true;

        /// <summary>
        /// isUseCopyMaterialが有効な時に使用されるマテリアル
        /// </summary>
    [SerializeField,HideInInspector]
    Material m_copyMaterial;
    #endregion

    #region インスペクタに見せない項目
    /// <summary>
    /// グラデーション画像
    /// </summary>
    [SerializeField,HideInInspector]
    Texture2D m_colorTex;

    Graphic m_graphic;
    Renderer m_renderer;
    Material m_defaultMaterial;
    #endregion

    void OnEnable()
    {
        m_graphic = GetComponent<Graphic>();
        // The Renderer is looked up only when there is no Graphic, and SetMaterial picks whichever
        // of the two this step found.
        m_renderer = m_graphic == null ? GetComponent<Renderer>() : null;
        m_defaultMaterial = m_graphic != null ? m_graphic.material : m_renderer.material;

        // The gradation image: 256 x 1 pixels sampled from the gradient, left to right.
        if (m_colorTex == null)
        {
            m_colorTex = new Texture2D(256, 1);
        }
        for (int x = 0; x < m_colorTex.width; x++)
        {
            // x / (width - 1) maps the first pixel to 0 and the last to 1: with 256 pixels, x =
            // 255 gives 1.0 and x = 128 gives about 0.502.
            m_colorTex.SetPixel(x, 0, m_gradient.Evaluate(x / (float)(m_colorTex.width - 1)));
        }
        // Apply uploads the SetPixel changes to the GPU; without it the shader samples the
        // texture's old contents.
        m_colorTex.Apply();

        var material = m_useMaterial;
        if (isUseCopyMaterial)
        {
            if (m_copyMaterial == null)
            {
                // The copy is kept in a serialized field, so later enables reuse it instead of
                // making another.
                m_copyMaterial = new Material(m_useMaterial);
            }
            material = m_copyMaterial;
        }
        material.SetTexture("_GradationTex", m_colorTex);
        SetMaterial(material);
    }

    void OnDisable()
    {
        SetMaterial(m_defaultMaterial);
    }

    void SetMaterial(Material material)
    {
        if (m_graphic != null)
        {
            m_graphic.material = material;
        }
        else
        {
            m_renderer.material = material;
        }
    }
}
