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

    /// <summary>
    /// Cached component and material references; none of them are serialized, so they start empty
    /// on each load.
    /// </summary>
    Graphic m_graphic;
    Renderer m_renderer;
    Material m_defaultMaterial;
    #endregion

}
