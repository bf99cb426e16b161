/*
 * Computes gold tax from captured cities. UpdateTaxes sums each city's static tax_gold into an
 * hourly rate. The getters optionally scale that rate by a coefficient for the hours since lastTax
 * plus ScienceTaxBonus.
 */
using UnityEngine;

public class TaxData
{
    public int     lastTax;
    public int lastClanTax;
    private int taxPerHour;
    
    public float ScienceTaxBonus { private get; set; }
    public int TaxTimeLeftMS { get { return TimeController.Timestamp - lastTax; } }
    /// <summary>
    /// Whole hours since lastTax, truncated toward zero.
    /// </summary>
    public int TotalHoursLeft {get{return (int) TimeController.GetTimeSpan(TaxTimeLeftMS).TotalHours; }}
    public int GetTaxPerHour(bool withKoeff) { return withKoeff ? (int)(taxPerHour * (StaticData.Instance.Get.GetTaxKoeff(TotalHoursLeft)+ ScienceTaxBonus)) : taxPerHour; }
    public int GetTotalHours(bool withKoeff)
    {
        int total = taxPerHour * TotalHoursLeft;
        return withKoeff ? (int)(total * (StaticData.Instance.Get.GetTaxKoeff(TotalHoursLeft) + ScienceTaxBonus)) : total;
    }

    public void UpdateTaxes()
    {
        taxPerHour = 0;
        foreach (var userCity in PlayerData.Instance.citiesData.UserCities)
        {
            // Static city ID 0 adds no tax.
            if(userCity.Key == 0) continue;
            taxPerHour += StaticData.Instance.Get.GetCity(userCity.Key).tax_gold;
        }
    }
}
