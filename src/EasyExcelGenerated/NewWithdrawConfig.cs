using EasyExcel;

namespace EasyExcelGenerated
{
    /// <summary>Withdraw milestone: levels to pass, reward in yuan, videos needed.</summary>
    public class NewWithdrawConfig : EERowData
    {
        [EEKeyField] public int id;
        public int condition;
        public float rmb;
        public int video;
    }
}
