// A plain stand-in for FlaUI's automation elements: the members Browser.TaxControl calls. No
// window exists in this stand-in, so an element has no children and every find returns nothing.
using System;
using FlaUI.Core.Conditions;

namespace FlaUI.Core.AutomationElements
{
    public class AutomationElement
    {
        public AutomationElement(string automationId, string name)
        {
            AutomationId = automationId;
            Name = name;
        }

        public string AutomationId { get; }

        public string Name { get; }

        public AutomationElementPatterns Patterns => new AutomationElementPatterns(this);

        public AutomationElement[] FindAllChildren()
        {
            return new AutomationElement[0];
        }

        public AutomationElement FindFirstChild(Func<ConditionFactory, ConditionBase> conditionFunc)
        {
            return null;
        }

        public AutomationElement FindFirstDescendant(string automationId)
        {
            return null;
        }

        public AutomationElement FindFirstByXPath(string xPath)
        {
            return null;
        }
    }

    public class Window : AutomationElement
    {
        public Window(AutomationElement element) : base(element.AutomationId, element.Name) { }
    }

    public class TextBox : AutomationElement
    {
        public TextBox(AutomationElement element) : base(element.AutomationId, element.Name) { }

        public string Text { get; set; }
    }

    public class Button : AutomationElement
    {
        public Button(AutomationElement element) : base(element.AutomationId, element.Name) { }

        public void Invoke() { }
    }

    public class MenuItem : AutomationElement
    {
        public MenuItem(AutomationElement element) : base(element.AutomationId, element.Name) { }

        public void Invoke() { }
    }

    public class DataGridViewRow : AutomationElement
    {
        public DataGridViewRow(AutomationElement element) : base(element.AutomationId, element.Name) { }
    }

    public class DataGridView : AutomationElement
    {
        public DataGridView(AutomationElement element) : base(element.AutomationId, element.Name) { }

        public DataGridViewRow[] Rows => new DataGridViewRow[0];
    }

    /// <summary>
    /// Conversions to the typed elements; a missing element stays null.
    /// </summary>
    public static class AutomationElementExtensions
    {
        public static Window AsWindow(this AutomationElement self) => self == null ? null : new Window(self);

        public static TextBox AsTextBox(this AutomationElement self) => self == null ? null : new TextBox(self);

        public static Button AsButton(this AutomationElement self) => self == null ? null : new Button(self);

        public static MenuItem AsMenuItem(this AutomationElement self) => self == null ? null : new MenuItem(self);

        public static DataGridView AsDataGridView(this AutomationElement self) => self == null ? null : new DataGridView(self);
    }
}

namespace FlaUI.Core.Conditions
{
    public abstract class ConditionBase
    {
    }

    public class PropertyCondition : ConditionBase
    {
        public PropertyCondition(string property, object value)
        {
            Property = property;
            Value = value;
        }

        public string Property { get; }

        public object Value { get; }
    }

    public class ConditionFactory
    {
        public PropertyCondition ByAutomationId(string automationId) => new PropertyCondition("AutomationId", automationId);

        public PropertyCondition ByName(string name) => new PropertyCondition("Name", name);
    }
}
