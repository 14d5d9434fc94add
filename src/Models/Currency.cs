/*
 * Currency code and symbol read from a project's Currency member.
 */
namespace DALDAVEL.Models
{
    public class Currency
    {
        public string Code { get; set; }
        public string Symbol { get; set; }
    }
}
