// A plain stand-in for FlaUI's automation objects: the members Browser.TaxControl calls. There is
// no UI Automation tree here, so the desktop has no children and every search finds nothing.
using FlaUI.Core.AutomationElements;

namespace FlaUI.Core
{
    public abstract class AutomationBase
    {
        public AutomationElement GetDesktop()
        {
            return new AutomationElement("", "Desktop");
        }
    }

    /// <summary>
    /// A property read from an element; converts to its value.
    /// </summary>
    public class AutomationProperty<T>
    {
        public AutomationProperty(T value)
        {
            Value = value;
        }

        public T Value { get; }

        public static implicit operator T(AutomationProperty<T> property)
        {
            return property == null ? default(T) : property.Value;
        }
    }

    public class AutomationPattern<T>
    {
        public AutomationPattern(T pattern)
        {
            Pattern = pattern;
        }

        public T Pattern { get; }
    }

    public class ValuePattern
    {
        public ValuePattern(string value)
        {
            Value = new AutomationProperty<string>(value);
        }

        public AutomationProperty<string> Value { get; }
    }

    public class AutomationElementPatterns
    {
        public AutomationElementPatterns(AutomationElement element)
        {
            Value = new AutomationPattern<ValuePattern>(new ValuePattern(element.Name));
        }

        public AutomationPattern<ValuePattern> Value { get; }
    }
}

namespace FlaUI.UIA3
{
    public class UIA3Automation : FlaUI.Core.AutomationBase
    {
    }
}
