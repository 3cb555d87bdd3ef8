using EasyExcel;

namespace EasyExcelGenerated
{
    /// <summary>Day of the 12-yuan tasks; each task is [target, reward in yuan].</summary>
    public class Money12 : EERowData
    {
        [EEKeyField] public int Id;
        public float[] levelTask;
        public float[] videoTask;
        public float[] propTask;
        public float[] cashTask;
    }
}
