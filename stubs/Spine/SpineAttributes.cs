// Stand-in for spine-unity's inspector attributes (SpineAnimation, SpineSkin, SpineSlot, SpineAttachment): they
// only mark string fields for the editor's pickers.
using System;

namespace Spine.Unity
{
    [AttributeUsage(AttributeTargets.Field)]
    public abstract class SpineAttributeBase : Attribute
    {
        public string startsWith = "";
        public string dataField = "";
        public bool includeNone = true;
        public bool fallbackToTextField;
    }

    public class SpineAnimationAttribute : SpineAttributeBase
    {
        public SpineAnimationAttribute(string startsWith = "", string dataField = "", bool includeNone = true,
            bool fallbackToTextField = false)
        {
            this.startsWith = startsWith;
            this.dataField = dataField;
            this.includeNone = includeNone;
            this.fallbackToTextField = fallbackToTextField;
        }
    }

    public class SpineSkinAttribute : SpineAttributeBase
    {
        public bool defaultAsEmptyString;

        public SpineSkinAttribute(string startsWith = "", string dataField = "", bool includeNone = true,
            bool fallbackToTextField = false, bool defaultAsEmptyString = false)
        {
            this.startsWith = startsWith;
            this.dataField = dataField;
            this.includeNone = includeNone;
            this.fallbackToTextField = fallbackToTextField;
            this.defaultAsEmptyString = defaultAsEmptyString;
        }
    }

    /// <summary>
    /// spine-unity's slot attribute also takes constructor arguments, such as a name prefix, a data
    /// field and a bounding-box filter. This one has only the base defaults.
    /// </summary>
    public class SpineSlotAttribute : SpineAttributeBase
    {
    }

    public class SpineAttachmentAttribute : SpineAttributeBase
    {
        public string slotField = "";
        public string skinField = "";

        public SpineAttachmentAttribute(string slotField = "", string skinField = "")
        {
            this.slotField = slotField;
            this.skinField = skinField;
        }
    }
}
