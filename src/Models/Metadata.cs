/*
 * One metadata field of a project: its id, name, value and default, input limits such as required,
 * read-only, option counts and lengths, and its Type and Control codes. Options and DefaultValue
 * are untyped, so they hold whatever JSON the response carries.
 */
using System.Collections.Generic;

namespace DALDAVEL.Models
{
    public class Metadata
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Value { get; set; }
        public object Language { get; set; }
        public object DefaultValue { get; set; }
        public string Watermark { get; set; }
        public bool IsRequired { get; set; }
        public bool IsReadOnly { get; set; }
        public int Type { get; set; }
        public int Control { get; set; }
        public int TotalOptionsCount { get; set; }
        public int MinOptionLength { get; set; }
        public int MaxOptionLength { get; set; }
        public List<object> Options { get; set; }
        public int MaximumLength { get; set; }
    }
}
