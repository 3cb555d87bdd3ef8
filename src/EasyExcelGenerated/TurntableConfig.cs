using EasyExcel;

namespace EasyExcelGenerated
{
    /// <summary>Turntable slice ID (45° each): draw weight, type 1 cash or 3 phone fragments, fragment count.</summary>
    public class TurntableConfig : EERowData
    {
        [EEKeyField] public int ID;
        public int prob;
        public int type;
        public int reward;
    }
}
