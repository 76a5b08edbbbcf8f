using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 画像の色相/明度/彩度を調整する
/// </summary>
[ExecuteAlways]
[RequireComponent(typeof(Graphic))]
public class HLSMEffect : MonoBehaviour
{
    [SerializeField]
    public bool m_useCopyMaterial = true;

    [SerializeField]
    Material m_material;

    [SerializeField,HideInInspector]
    Material m_copyMaterial;
    [System.Serializable]
    struct HLSData
    {
        [SerializeField,Range(0.0f,360.0f)]
        public float hue;
        [SerializeField,Range(-1.0f,1.0f)]
        public float luminance;
        [SerializeField,Range(-1.0f,1.0f)]
        public float saturation;
        [SerializeField]
        public bool mul;
        public HLSData(float hue,float luminance,float saturation,bool mul)
        {
            this.hue = hue;
            this.luminance = luminance;
            this.saturation = saturation;
            this.mul = mul;
        }
    }
    private HLSData m_prevData;
    Graphic graphic;
    void OnEnable(){
        graphic = GetComponent<Graphic>();
        // The assigned material, or a copy of it (or of the graphic's own) kept for this object,
        // replaces the graphic's own.
        if(m_material != null || m_useCopyMaterial){
            var source = m_material != null ? m_material : graphic.material;
            if(m_useCopyMaterial && m_copyMaterial == null){
                m_copyMaterial = new Material(source);
            }
            graphic.material = m_useCopyMaterial ? m_copyMaterial : source;
        }

        // A hue outside its range never equals the data, so the next Update pushes the current
        // values.
        m_prevData = new HLSData(-1,0,0,false);
    }
    void Update()
    {
        // Material values are pushed only when the inspector data differs from the last pushed
        // copy, so an unchanged effect costs one struct comparison per frame.
        if(m_data.Equals(m_prevData) == false){
            if(graphic == null){
                graphic = GetComponent<Graphic>();
            }
            // This writes to the material the graphic currently uses; if that material is shared,
            // every graphic using it changes too.
            var material = graphic.material;
            m_prevData = m_data;
            material.SetFloat("_Hue", m_data.hue);
            material.SetFloat("_Luminance", m_data.luminance);
            material.SetFloat("_Saturation", m_data.saturation);
            // The shader receives the bool as a float, 1 for true and 0 for false.
            material.SetFloat("_Mul", m_data.mul ? 1.0f : 0.0f);
        }
    }
    [SerializeField]
    HLSData m_data = new HLSData(0,0,0,false);
}
