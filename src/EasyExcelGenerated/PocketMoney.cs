using EasyExcel;

namespace EasyExcelGenerated
{
    /// <summary>Progress section of a quota: from progressAlue percent on, a video adds min_a..max_a percent.</summary>
    public class PocketMoney : EERowData
    {
        [EEKeyField] public int ID;
        public int QuotaId;
        public float progressAlue;
        public float min_a;
        public float max_a;
    }
}
