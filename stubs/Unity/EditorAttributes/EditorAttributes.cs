// Stand-in for the EditorAttributes inspector package (EditorAttributes: Void, ButtonField, HideField, ShowField).
using System;

namespace EditorAttributes
{
    // An empty field type that only carries an inspector attribute.
    [Serializable]
    public struct Void
    {
    }

    // Draws a button that calls the method FunctionName on the component (a host presses it through reflection).
    [AttributeUsage(AttributeTargets.Field)]
    public class ButtonFieldAttribute : Attribute
    {
        public ButtonFieldAttribute(string functionName, string buttonLabel = "", float buttonHeight = 18f)
        {
            FunctionName = functionName;
            ButtonLabel = buttonLabel;
            ButtonHeight = buttonHeight;
        }

        public string FunctionName { get; }
        public string ButtonLabel { get; }
        public float ButtonHeight { get; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideFieldAttribute : Attribute
    {
        public HideFieldAttribute(string conditionName)
        {
            ConditionName = conditionName;
        }

        public string ConditionName { get; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ShowFieldAttribute : Attribute
    {
        public ShowFieldAttribute(string conditionName, object enumValue)
        {
            ConditionName = conditionName;
            EnumValue = enumValue;
        }

        public string ConditionName { get; }
        public object EnumValue { get; }
    }
}
