/*
 * One named cost line of a project; the object-typed members take any JSON value, as raw tokens
 * for objects and arrays.
 */
namespace DALDAVEL.Models
{
    public class CostDetail
    {
        public string Comment { get; set; }
        public bool IsPromoDisc { get; set; }
        public object Language { get; set; }
        public string Name { get; set; }
        public double Value { get; set; }
        public object Description { get; set; }
        public object CostBandDetails { get; set; }
    }
}
