/*
 * The same code and symbol shape, filled from a project's CurrencyInfo member.
 */
namespace DALDAVEL.Models
{
    public class CurrencyInfo
    {
        public string Code { get; set; }
        public string Symbol { get; set; }
    }
}
