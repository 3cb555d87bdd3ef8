using EasyExcel;

namespace EasyExcelGenerated
{
    /// <summary>Red-packet tier: coin bracket [Section[0], Section[1]) and the packet range Min..Max (yuan).</summary>
    public class HongBaoConfig : EERowData
    {
        [EEKeyField] public int ID;
        public float[] Section;
        public float Min;
        public float Max;
    }
}
