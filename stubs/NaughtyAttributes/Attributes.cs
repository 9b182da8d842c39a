// Stand-in for NaughtyAttributes (NaughtyAttributes.ButtonAttribute, ShowIfAttribute, ReadOnlyAttribute,
// LabelAttribute, HorizontalLineAttribute, ResizableTextAreaAttribute, OnValueChangedAttribute, DropdownAttribute):
// inspector attributes that keep their arguments. There is no inspector: they change nothing at run time.
using System;

namespace NaughtyAttributes
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class ButtonAttribute : Attribute
    {
        public string Text { get; private set; }
        public EButtonEnableMode SelectedEnableMode { get; private set; }

        public ButtonAttribute(string text = null, EButtonEnableMode enabledMode = EButtonEnableMode.Always)
        {
            Text = text;
            SelectedEnableMode = enabledMode;
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class ShowIfAttribute : Attribute
    {
        public string[] Conditions { get; private set; }
        public Enum EnumValue { get; private set; }

        public ShowIfAttribute(string condition)
        {
            Conditions = new[] { condition };
        }

        public ShowIfAttribute(string enumName, object enumValue)
        {
            Conditions = new[] { enumName };
            // A value that is not an enum is kept here as a null EnumValue, where
            // NaughtyAttributes throws ArgumentNullException.
            EnumValue = enumValue as Enum;
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class ReadOnlyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class LabelAttribute : Attribute
    {
        public string Label { get; private set; }

        public LabelAttribute(string label)
        {
            Label = label;
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
    public class HorizontalLineAttribute : Attribute
    {
        public float Height { get; private set; }
        public EColor Color { get; private set; }

        /// <summary>
        /// Color stays at the enum's first member, EColor.Red, in this stub, while
        /// NaughtyAttributes draws a gray line when no colour is given.
        /// </summary>
        public HorizontalLineAttribute(float height)
        {
            Height = height;
        }

        public HorizontalLineAttribute(float height, EColor color)
        {
            Height = height;
            Color = color;
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class ResizableTextAreaAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
    public class OnValueChangedAttribute : Attribute
    {
        public string CallbackName { get; private set; }

        public OnValueChangedAttribute(string callbackName)
        {
            CallbackName = callbackName;
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class DropdownAttribute : Attribute
    {
        public string ValuesName { get; private set; }

        public DropdownAttribute(string valuesName)
        {
            ValuesName = valuesName;
        }
    }
}
