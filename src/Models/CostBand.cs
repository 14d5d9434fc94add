/*
 * One cost band from the project JSON: its id, word count, minimum value and untyped per-word
 * costs.
 */
namespace DALDAVEL.Models
{
    public class CostBand
    {
        public int BandId { get; set; }
        public int WordCount { get; set; }
        public object RepeatedCostPerWord { get; set; }
        public object WordCost { get; set; }
        public int MinValue { get; set; }
    }
}
