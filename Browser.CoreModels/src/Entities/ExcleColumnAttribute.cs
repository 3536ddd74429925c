using System;

namespace Browser.CoreModels.Entities
{
    /// <summary>
    /// The column (0-based) a property takes in an Excel sheet.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ExcleColumnAttribute : Attribute
    {
        public int Index { get; set; }
    }
}
