using EasyExcel;

namespace EasyExcelGenerated
{
    /// <summary>Level row: the tile types dealt in pairs and the number of red-packet pairs. Row -1 holds [first random level, top level].</summary>
    public class LevelsConfig : EERowData
    {
        [EEKeyField] public int ID;
        public int[] tileList;
        public int hongbaoNum;
    }
}
