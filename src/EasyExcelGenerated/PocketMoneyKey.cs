using EasyExcel;

namespace EasyExcelGenerated
{
    /// <summary>Piggy quota: amount in yuan and the payout key of each withdrawal in turn.</summary>
    public class PocketMoneyKey : EERowData
    {
        [EEKeyField] public int QuotaId;
        public float Value;
        public string[] GetMoneyKey;
    }
}
