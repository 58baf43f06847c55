using System;
using UnityEngine;

namespace RaltaRix
{
    /// <summary>
    /// Changes the color of either: the Field Property or a block of
    /// fields/properties if this is attached to the opening "Begin" Section.
    /// </summary>
    public class ColorAttribute : PropertyAttribute
    {
        /// <summary>
        /// The Color for the field
        /// </summary>
        public string colorKey;

        /// <summary>
        /// Only show this color if any of these conditions are true
        /// </summary>
        public string[] conditions;

        /// <summary>
        /// Changes the color of either: the Field Property or a block of
        /// fields/properties if this is attached to the opening "Begin" Section.
        /// </summary>
        public ColorAttribute(string colorKey, params string[] conditions)
        {
            // When no conditions are passed, params supplies an empty array; null is stored only
            // if null is passed explicitly.
            this.colorKey = colorKey;
            this.conditions = conditions;
        }
    }

    /// <summary>
    /// Forces the Property field to disable editing on the Inspector <br />
    /// For handling the state, use the readonly property drawer to skip over this
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class DisabledAttribute : PropertyAttribute
    {
        /// <summary>
        /// Only disable if any of these conditions are true
        /// </summary>
        public string[] conditions;

        /// <summary>
        /// Forces the Property field to disable editing on the Inspector <br />
        /// For handling the state, use the readonly property drawer to skip over this
        /// </summary>
        /// <param name="conditions">Only disable if any of these conditions are true.<br />
        /// If empty, will always be disabled.</param>
        public DisabledAttribute(params string[] conditions)
        {
            // The usage allows several instances on one field, and each keeps its own conditions.
            this.conditions = conditions;
        }
    }

    /// <summary>
    /// UI Enumeration Only Attribute to show Something on the Inspector
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumFlagsAttribute : PropertyAttribute
    {
        /// <summary>
        /// UI Enumeration Only Attribute to show Something on the Inspector
        /// </summary>
        public EnumFlagsAttribute() { }
    }
    
    /// <summary>
    /// Forces property and all children to be expanded in the inspector.
    /// When expanded, the user can't disable it.
    /// Currently only works for <br/>
    /// - [SerializeField] types (Not fully exposed fields/properties) <br />
    /// - root unity object Inspector Fields (Not Custom Editor OnInspector Fields) <br />
    /// - MonoBehaviour and SerializedObject instances. <br />
    /// Not for use when an Editor Testing Context is active.
    /// </summary>
    public class ExpandableAttribute : PropertyAttribute
    {
        /// <summary>
        /// Only expand this if any of these conditions are true
        /// </summary>
        public string[] conditions;
        
        /// <summary>
        /// Forces property and all children to be expanded in the inspector.
        /// When expanded, the user can't disable it.
        /// Currently only works for <br/>
        /// - [SerializeField] types (Not fully exposed fields/properties) <br />
        /// - root unity object Inspector Fields (Not Custom Editor OnInspector Fields) <br />
        /// - MonoBehaviour and SerializedObject instances. <br />
        /// Not for use when an Editor Testing Context is active.
        /// </summary>
        public ExpandableAttribute(params string[] conditions)
        {
            // Conditions are stored as plain strings, and nothing here resolves them.
            this.conditions = conditions;
        }
    }

    /// <summary>
    /// Disables the ability for the field to be directly collapsable. Expandable Instance/Array fields will start in
    /// collapsed state. Use this if you desire to disable expanding/collapsing
    /// in expandable fields, for example if you're nesting expandable fields.
    /// </summary>
    public class FoldoutAttribute : PropertyAttribute
    {
        /// <summary>
        /// Disables the ability for the field to be directly collapsable. Expandable Instance/Array fields will start in
        /// collapsed state. Use this if you desire to disable expanding/collapsing
        /// in expandable fields, for example if you're nesting expandable fields.
        /// </summary>
        public FoldoutAttribute() { }
    }

    /// <summary>
    /// UI Enumeration Only Attribute to show Something on the Inspector
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class FormatAttribute : PropertyAttribute
    {
        /// <summary>
        /// Assign Custom Formatting to the visuals
        /// </summary>
        public Format format;

        /// <summary>
        /// Assign Mathematical Operations to the value
        /// </summary>
        public FormatOps ops;

        /// <summary>
        /// Assign Custom Formatting to the visuals
        /// </summary>
        public FormatAttribute(Format format, FormatOps ops = FormatOps.NONE)
        {
            // When ops is omitted, this overload stores FormatOps.NONE.
            this.format = format;
            this.ops = ops;
        }

        /// <summary>
        /// Assign Mathematical Operations to the value
        /// </summary>
        public FormatAttribute(FormatOps ops = FormatOps.NONE)
        {
            // A bare [Format] binds here because the other overload needs a Format argument, so
            // format becomes Format.NONE.
            this.format = Format.NONE;
            this.ops = ops;
        }
    }

    /// <summary>
    /// Forces the Property field to NOT appear in the Inspector<br />
    /// For handling the state, use the readonly property drawer to skip over this
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class HiddenAttribute : PropertyAttribute
    {
        /// <summary>
        /// Only hide this if any of these conditions are true
        /// </summary>
        public string[] conditions;

        /// <summary>
        /// Forces the Property field to NOT appear in the Inspector<br />
        /// For handling the state, use the readonly property drawer to skip over this
        /// </summary>
        /// <param name="conditions">Only hide this if any of these conditions are true.<br />
        /// If empty, will always be hidden.</param>
        public HiddenAttribute(params string[] conditions)
        {
            // The usage allows any target and repeats, but Unity only consults PropertyAttribute
            // drawers for serialized fields.
            this.conditions = conditions;
        }
    }

    /// <summary>
    /// Shifts the drawn area of the field to the right.
    /// For example, this is default for foldout properties.
    /// </summary>
    public class IndentAttribute : PropertyAttribute
    {
        /// <summary>
        /// Number of tabs to shift to the right
        /// </summary>
        public int level;

        /// <summary>
        /// Shifts the drawn area of the field to the right.
        /// For example, this is default for foldout properties.
        /// </summary>
        /// <param name="level">Number of tabs to shift to the right</param>
        public IndentAttribute(int level = 1)
        {
            // Stored as given with no bounds check; zero and negative levels pass through.
            this.level = level;
        }
    }

    /// <summary>
    /// Formatting to have a message show at the top of the Inspector. <br />
    /// Does not apply to the Tooltip. <br />
    /// Store your note messages inside another location like Localization or NoteLibrary.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class InfoBoxAttribute : PropertyAttribute
    {
        /// <summary>
        /// the text visual
        /// </summary>
        public string text;

        /// <summary>
        /// Should there be an outline for the container?
        /// </summary>
        public bool border;

        /// <summary>
        /// Formatting to have a message show at the top of the Inspector. <br />
        /// Does not apply to the Tooltip. <br />
        /// Store your note messages inside another location like Localization or NoteLibrary.
        /// </summary>
        /// <param name="text">the text visual</param>
        /// <param name="border">Should there be an outline for the container?</param>
        public InfoBoxAttribute(string text, bool border = false)
        {
            this.text = text;
            this.border = border;
        }
    }
    
    /// <summary>
    /// Should the visual value being represented with multi selections be an int?
    /// </summary>
    public class IntValueAttribute : PropertyAttribute
    {
        /// <summary>
        /// Should the visual value being represented with multi selections be an int?
        /// </summary>
        public IntValueAttribute() { }
    }
    
    /// <summary>
    /// Adds a comma and returns if the User may need to scroll to read the data better. <br />
    /// Use this instead of typing \n in the tooltip itself. <br />
    /// Store your tooltips inside another location like Localization or NoteLibrary.
    /// </summary>
    public class LabelAttribute : PropertyAttribute
    {
        /// <summary>
        /// the text on help hover
        /// </summary>
        public string text;

        /// <summary>
        /// Adds a comma and returns if the User may need to scroll to read the data better. <br />
        /// Use this instead of typing \n in the tooltip itself. <br />
        /// Store your tooltips inside another location like Localization or NoteLibrary.
        /// </summary>
        /// <param name="text">the text on help hover</param>
        public LabelAttribute(string text)
        {
            this.text = text;
        }
    }
    
    /// <summary>
    /// Sets the number of text lines to display for the target Property on the Inspector.
    /// </summary>
    public class LineCountAttribute : PropertyAttribute
    {
        /// <summary>
        /// number of lines shown for the property.
        /// </summary>
        public int count;

        /// <summary>
        /// Sets the number of text lines to display for the target Property on the Inspector.
        /// </summary>
        /// <param name="count">number of lines shown for the property.</param>
        public LineCountAttribute(int count)
        {
            // No range check, so zero or negative counts are stored unchanged.
            this.count = count;
        }
    }

    /// <summary>
    /// Groups a pair of members/arrays together in the editor.<br />
    /// - There is no error checking regarding collection sizes, it is assumed that they are already sized.<br/>
    /// - The first member of a Tuple will ALWAYS wrap up all the additional elements in the Tuple!<br />
    ///   Order does matter here! The Tuple drawer should be constructed to draw from first to last member.<br />
    /// - Tuple generally performs best when it's two members under the same class/object. <br/>
    /// - This is not intended to always work for all combinations of members, arrays, props, etc.<br/>
    /// - This is not intended for drawing 3+ relative members(in a Tuple). A tuple of <br />
    ///   *Time(0) | Value(0) | Easement(0)* for example would always draw as *Time(0)* <br />
    /// - Specify any additional bools in order for the delimiter visibility. <br />
    /// - The class that this is attached to must subclass from Unity Object!
    /// </summary>
    public class ListTupleAttribute : PropertyAttribute
    {
        /// <summary>
        /// sizes of each grouped element
        /// </summary>
        public int[] sizes;
        
        /// <summary>
        /// Applies an Element(n) Index Tuple drawing for 
        /// a list of non foldout types.
        /// </summary>
        /// <param name="sizes"> the pixel size of each element </param>
        public ListTupleAttribute(params int[] sizes)
        {
            // With no sizes, the params array is empty, not null.
            this.sizes = sizes;
        }
    }

    /// <summary>
    /// Represents min and maximum bounding limits of proper general numerical values (eg. floats or ints). It's similar to a Range attribute but without the visual float/int slider bar.
    /// </summary>
    public class MinMaxAttribute : PropertyAttribute
    {
        /// <summary>
        /// Represents minimum (x) and max (y) bounding limits of proper general numerical values (eg. floats or ints)
        /// </summary>
        public Vector2 absMaxMin;
        
        /// <summary>
        /// Represents min (x) and max (y) value restrictions.
        /// If this is true, with all values are rounded to accomodate.
        /// </summary>
        public readonly bool restrictToInt;

        /// <summary>
        /// Represents min and maximum bounding limits of proper general numerical values (eg. floats or ints)
        /// </summary>
        /// <param name="absMin">minimum bounding value</param>
        /// <param name="absMax">maximum bounding value</param>
        public MinMaxAttribute(int absMin, int absMax)
        {
            // [MinMax(0, 10)] binds here and sets restrictToInt. A float literal for either bound,
            // as in [MinMax(0f, 10)], selects the float overload instead. x holds the minimum and
            // y the maximum.
            restrictToInt = true;
            // Vector2 stores floats, so ints above 2^24 are rounded: 16777217 is stored as
            // 16777216. The order of the bounds is not checked, and a minimum above the maximum is
            // kept as given.
            absMaxMin = new Vector2(absMin, absMax);
        }
        
        /// <inheritdoc cref="MinMaxAttribute(int,int)"/>
        /// <param name="absMin">minimum bounding value</param>
        /// <param name="absMax">maximum bounding value</param>
        public MinMaxAttribute(float absMin, float absMax)
        {
            restrictToInt = false;
            absMaxMin = new Vector2(absMin, absMax);
        }
    }
    
    /// <summary>
    /// Removes the field name from view on the inspector.
    /// Generally best to use this on a single variable of the whole class for clarity on classlikes 
    /// </summary>
    public class NoLabelAttribute : PropertyAttribute
    {
        /// <summary>
        /// Removes the field name from view on the inspector.
        /// Generally best to use this on a single variable of the whole class for clarity on classlikes 
        /// </summary>
        public NoLabelAttribute() { }
    }
    
    
    /// <summary>
    /// Formatting to have a note appear anywhere on the Inspector <br />
    /// Does not apply to the Tooltip. <br />
    /// Store your note messages inside another location like Localization or NoteLibrary.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class NoteAttribute : PropertyAttribute
    {
        /// <summary>
        /// the text visual
        /// </summary>
        public string text;

        /// <summary>
        /// Should there be an outline for the container?
        /// </summary>
        public bool border;
        
        /// <summary>
        /// Only show this note if any of these conditions are true
        /// </summary>
        public string[] conditions;

        /// <summary>
        /// Formatting to have a note appear anywhere on the Inspector <br />
        /// Does not apply to the Tooltip. <br />
        /// Store your note messages inside another location like Localization or NoteLibrary.
        /// </summary>
        /// <param name="text">the text visual</param>
        /// <param name="conditions">Only show this note if any of these conditions are true</param>
        public NoteAttribute(string text, params string[] conditions)
        {
            // Calls without a bool as the second argument, such as [Note("text")] or [Note("text",
            // "cond")], bind here, so border is always false on this path.
            this.text = text;
            this.border = false;
            this.conditions = conditions;
        }

        /// <summary>
        /// Formatting to have a note appear anywhere on the Inspector <br />
        /// Does not apply to the Tooltip. <br />
        /// Store your note messages inside another location like Localization or NoteLibrary.
        /// </summary>
        /// <param name="text">the text visual</param>
        /// <param name="border">Should there be an outline for the container?</param>
        /// <param name="conditions">Only show this note if any of these conditions are true</param>
        public NoteAttribute(string text, bool border = false, params string[] conditions)
        {
            // A bool right after the text selects this overload, and the conditions follow it.
            this.text = text;
            this.border = border;
            this.conditions = conditions;
        }
    }

    /// <summary>
    /// Applies the Unity Inspector file/folder picker to a string to get an asset or directory path.<br />
    /// Be sure to only use this on string types!
    /// </summary>
    public class PathAttribute : PropertyAttribute
    {
        /// <summary>
        /// type of path
        /// - "asset" for File Path | default <br />
        /// - "resource" for Unity Project Folder Path
        /// </summary>
        public string pathType;
        
        /// <summary>
        /// target of path
        /// - "directory" to find the folder path | default <br />
        /// - "file" to find a specific file<br />
        /// </summary>
        public string pathTarget;
        
        /// <summary>
        /// enable the ability for the user to manually input a value without a file picker.
        /// </summary>
        public bool allowManualEdit;

        /// <summary>
        /// Creates a system based window to browse and select a project file or folder location.
        /// </summary>
        /// <param name="pathType">
        /// - "asset" for File Path | default <br />
        /// - "resource" for Unity Project Folder Path
        /// </param>
        /// <param name="pathTarget">
        /// - "file" to find a specific file<br />
        /// - "directory" to find the folder path | default
        /// </param>
        /// <param name="allowManualEdit">
        /// enable the ability for the user to manually input a value without a file picker.
        /// </param>
        public PathAttribute(string pathType = "asset", string pathTarget = "directory",  bool allowManualEdit = false)
        {
            // Path type and target are free strings; nothing limits them to the documented values.
            this.pathType = pathType;
            this.pathTarget = pathTarget;
            this.allowManualEdit = allowManualEdit;
        }
    }

    /// <summary>
    /// Enables the Thumbnail Texture Preview for both Sprites and Textures respectively.
    /// Unity already has early support with the sprites, textures are not.
    /// </summary>
    public class PreviewAttribute : PropertyAttribute
    {
        /// <summary>
        /// Enables the Thumbnail Texture Preview for both Sprites and Textures respectively.
        /// Unity already has early support with the sprites, textures are not.
        /// This attribute is for shortening code and integrating both respectively
        /// </summary>
        public PreviewAttribute() { }
    }

    /// <summary>
    /// <para>
    /// Allows Button Drawer to apply an Asset path to the string variable.<br/>
    /// This is consistent with FindAssets and SystemPath APIs (without "Assets/" prefix).
    /// Example: "SCREENS/Profiles"
    /// </para>
    /// <para>
    /// Default Local Paths:
    /// - "Sci-Fi"
    /// </para>
    /// </summary>
    public class ProfileAssetAttribute : PropertyAttribute
    {
        /// <summary>
        /// <para>
        /// Allows Button Drawer to apply an Asset Path that searches for all assets of its type.<br />
        /// On Click, this ToString() its large contents into the debug logger unity console.
        /// This requires UnityEditor and at least one ScriptableObject or Prefabbed MonoBehaviour type.
        /// Null and Empty Strings are not counted as valid assets. The asset must have it's serialized field visible.
        /// /// This is consistent with FindAssets and SystemPath APIs (without "Assets/" prefix).
        /// Example: "SCREENS/Profiles"
        /// </para>
        /// <para>
        /// Default Local Paths:
        /// - "Sci-Fi"
        /// </para>
        /// </summary>
        public ProfileAssetAttribute() { }
    }
    
    /// <summary>
    /// Disables the user's ability to change the value on inspector, but will still show it. <br/>
    /// Non interactable UI fields. Use this anywhere you need a Console equivalent to show values. <br />
    /// If you need to format and show custom information, intercept the state via [OnValidate], or
    /// create a self contained block of JIT fields/properties via [Section("A")]...[Section()]
    /// </summary>
    public class ReadOnlyFieldAttribute : PropertyAttribute
    {
        /// <summary>
        /// should the console information contextual on copy and paste?
        /// </summary>
        public bool selectable;
        
        /// <summary>
        /// Disables the user's ability to change the value on inspector, but will still show it. <br/>
        /// Non interactable UI fields. Use this anywhere you need a Console equivalent to show values. <br />
        /// If you need to format and show custom information, intercept the state via [OnValidate], or
        /// create a self contained block of JIT fields/properties via [Section("A")]...[Section()]
        /// </summary>
        /// <param name="selectable">should the console information contextual on copy and paste?</param>
        public ReadOnlyFieldAttribute(bool selectable = false)
        {
            this.selectable = selectable;
        }
    }
    
    /// <summary>
    /// Enforces a member is set on the inspector. This attribute doesn't ensure the state during Play mode, however
    /// because serialized objects could possibly lose references via import/export.
    /// </summary>
    public class ReqAttribute : PropertyAttribute
    {
        /// <summary>
        /// Enforces a member is set on the inspector. This attribute doesn't ensure the state during Play mode, however
        /// because serialized objects could possibly lose references via import/export CRU several times.<br />
        /// For the runtime values, check values directly or use null-conditional access to your members. <br />
        /// Use [Label( "" )] attribute on fields for displaying errors contextually per-element.
        /// </summary>
        public ReqAttribute() { }
    }
    
    /// <summary>
    /// <para>
    /// Use on a bool field to adjust how grouping sections of a custom inspector.<br />
    /// The bottom section bool field is the one to be used.</para>
    /// </summary>
    public class SectionAttribute : PropertyAttribute
    {
        /// <summary>
        /// the optional group section header name
        /// </summary>
        public string label;
        
        /// <summary>
        /// optional inline button on group section header 01 label
        /// </summary>
        public string btnLabel01;
        
        /// <summary>
        /// optional inline button on group section header 01 target method to call on click
        /// </summary>
        public string methodName01;
        
        /// <summary>
        /// optional inline button on group section header 02 label
        /// </summary>
        public string btnLabel02;
        
        /// <summary>
        /// optional inline button on group section header 02 target method to call on click
        /// </summary>
        public string methodName02;

        /// <summary>
        /// begins a grouped bit of fields in the list, title optional
        /// </summary>
        /// <param name="label">the optional group section header name</param>
        public SectionAttribute(string label)
        {
            // Only the label is set; both button label and method name pairs stay null.
            this.label = label;
        }

        /// <summary>
        /// Adds an optional inline button on the group section header
        /// </summary>
        /// <param name="label">the optional group section header name</param>
        /// <param name="btnLabel01">optional inline button on group section header 01</param>
        /// <param name="methodName01">optional inline button on group section header 01 target method to call on click</param>
        public SectionAttribute(string label, string btnLabel01, string methodName01)
        {
            // The second button pair stays null.
            this.label = label;
            this.btnLabel01 = btnLabel01;
            this.methodName01 = methodName01;
        }

        /// <summary>
        /// Adds 1-2 optional inline buttons on the group section header
        /// </summary>
        /// <param name="label">the optional group section header name</param>
        /// <param name="btnLabel01">optional inline button on group section header 01</param>
        /// <param name="methodName01">optional inline button on group section header 01 target method to call on click</param>
        /// <param name="btnLabel02">optional inline button on group section header 02</param>
        /// <param name="methodName02">optional inline button on group section header 02 target method to call on click</param>
        public SectionAttribute (string label, string btnLabel01, string methodName01, string btnLabel02, string methodName02)
        {
            // Method names are kept as strings; nothing here checks that they exist on the target.
            this.label = label;
            this.btnLabel01 = btnLabel01;
            this.methodName01 = methodName01;
            this.btnLabel02 = btnLabel02;
            this.methodName02 = methodName02;
        }
    }

    /// <summary>
    /// Sets numerical values to a float,int,short... etc numerical UI Field to flex to a UI Slider Drawer
    /// </summary>
    public class SliderAttribute : PropertyAttribute
    {
        /// <summary>
        /// Min value for the slider
        /// </summary>
        public float min;
        
        /// <summary>
        /// Max value for the slider
        /// </summary>
        public float max;
        
        /// <summary>
        /// custom text label on the prefix of the switch button
        /// </summary>
        public string prefix;
        
        /// <summary>
        /// the width in pixels of the text block slot before overflow
        /// </summary>
        public int prefixSize;
        
        /// <summary>
        /// custom text label on the postfix of the switch button
        /// </summary>
        public string postfix;
        
        /// <summary>
        /// the width in pixels of the text block slot before overflow
        /// </summary>
        public int postfixSize;

        /// <summary>
        /// Sets numerical values to an integral UI Field to flex to a UI Slider Drawer
        /// </summary>
        /// <param name="min">Min value for the slider</param>
        /// <param name="max">Max value for the slider</param>
        public SliderAttribute(int min, int max) : this (null, 0, min, max, null, 0) { }
        
        /// <summary>
        /// Sets numerical values to an integral UI Field to flex to a UI Slider Drawer
        /// </summary>
        /// <param name="prefix">the text label on the prefix of the switch button</param>
        /// <param name="prefixSize">the width in pixels of the text block slot before overflow</param>
        /// <param name="min">Min value for the slider</param>
        /// <param name="max">Max value for the slider</param>
        public SliderAttribute(string prefix, int prefixSize, int min, int max) : this (prefix, prefixSize, min, max, null, 0) { }
        
        /// <summary>
        /// Sets numerical values to an integral UI Field to flex to a UI Slider Drawer
        /// </summary>
        /// <param name="min">Min value for the slider</param>
        /// <param name="max">Max value for the slider</param>
        /// <param name="postfix">the text label on the postfix of the switch button</param>
        /// <param name="postfixSize">the width in pixels of the text block slot before overflow</param>
        public SliderAttribute(int min, int max, string postfix, int postfixSize) : this (null, 0, min, max, postfix, postfixSize) { }
        
        /// <summary>
        /// Sets numerical values to an integral UI Field to flex to a UI Slider Drawer
        /// </summary>
        /// <param name="prefix">the text label on the prefix of the switch button</param>
        /// <param name="prefixSize">the width in pixels of the text block slot before overflow</param>
        /// <param name="min">Min value for the slider</param>
        /// <param name="max">Max value for the slider</param>
        /// <param name="postfix">the text label on the postfix of the switch button</param>
        /// <param name="postfixSize">the width in pixels of the text block slot before overflow</param>
        public SliderAttribute(string prefix, int prefixSize, int min, int max, string postfix, int postfixSize)
        {
            // Integer bounds such as [Slider(0, 10)] reach this constructor through the int
            // overloads. Both six-argument constructors write the same float fields, so nothing
            // records whether the int or float form was used.
            this.min = min;
            this.max = max;
            this.prefix = prefix;
            this.prefixSize = prefixSize;
            this.postfix = postfix;
            this.postfixSize = postfixSize;
        }

        /// <summary>
        /// Sets numerical values to a decimal UI Field to flex to a UI Slider Drawer
        /// </summary>
        /// <param name="min">Min value for the slider</param>
        /// <param name="max">Max value for the slider</param>
        public SliderAttribute(float min, float max) : this (null, 0, min, max, null, 0) { }
        
        /// <summary>
        /// Sets numerical values to a decimal UI Field to flex to a UI Slider Drawer
        /// </summary>
        /// <param name="prefix">the text label on the prefix of the switch button</param>
        /// <param name="prefixSize">the width in pixels of the text block slot before overflow</param>
        /// <param name="min">Min value for the slider</param>
        /// <param name="max">Max value for the slider</param>
        public SliderAttribute(string prefix, int prefixSize, float min, float max) : this (prefix, prefixSize, min, max, null, 0) { }
        
        /// <summary>
        /// Sets numerical values to a decimal UI Field to flex to a UI Slider Drawer
        /// </summary>
        /// <param name="min">Min value for the slider</param>
        /// <param name="max">Max value for the slider</param>
        /// <param name="postfix">the text label on the postfix of the switch button</param>
        /// <param name="postfixSize">the width in pixels of the text block slot before overflow</param>
        public SliderAttribute(float min, float max, string postfix, int postfixSize) : this (null, 0, min, max, postfix, postfixSize) { }
        
        /// <summary>
        /// Sets numerical values to a decimal UI Field to flex to a UI Slider Drawer
        /// </summary>
        /// <param name="prefix">the text label on the prefix of the switch button</param>
        /// <param name="prefixSize">the width in pixels of the text block slot before overflow</param>
        /// <param name="min">Min value for the slider</param>
        /// <param name="max">Max value for the slider</param>
        /// <param name="postfix">the text label on the postfix of the switch button</param>
        /// <param name="postfixSize">the width in pixels of the text block slot before overflow</param>
        public SliderAttribute(string prefix, int prefixSize, float min, float max, string postfix, int postfixSize)
        {
            // Any float literal among the bounds, as in [Slider(0f, 1)], routes the call here.
            // Nothing checks that min is below max.
            this.min = min;
            this.max = max;
            this.prefix = prefix;
            this.prefixSize = prefixSize;
            this.postfix = postfix;
            this.postfixSize = postfixSize;
        }
    }

    /// <summary>
    /// Transforms an enumeration to tabs for the property field. <br />
    /// Optional list of labels to override. <br />
    /// Optional Rollover property to allow scroll adjustments while hovering. <br />
    /// Caching the labels here ensures better performance per-frame. <br />
    /// </summary>
    public class TabsAttribute : PropertyAttribute
    {
        /// <summary>
        /// This will cycle the enumeration instead of being clamped at the bounds. <br />
        /// </summary>
        public readonly bool rollover;

        /// <summary>
        /// the text labels included in the enumeration order
        /// </summary>
        public readonly string[] labels;
        
        /// <summary>
        /// Transforms an enumeration to tabs for the property field. <br />
        /// - Provide a custom list of labels to override. <br />
        /// - Optional Rollover property to allow scroll adjustments while hovering.</br />
        /// Caching the labels here ensures better performance per-frame. <br />
        /// </summary>
        /// <param name="rollover">This will cycle the enumeration instead of being clamped at the bounds</param>
        /// <param name="labels">the text labels included in the enumeration order</param>
        public TabsAttribute(bool rollover = false, string[] labels = null)
        {
            // labels stays null when omitted, and nothing compares its length to the number of
            // enum values.
            this.rollover = rollover;
            this.labels = labels;
        }
    }

    /// <summary>
    /// Transforms the first field of ANY computed numerical type into a UI Toggle button Field respectively
    /// </summary>
    public class ToggleAttribute : PropertyAttribute
    {
        /// <summary>
        /// Switches between the short form and the long form UI Toggle buttons
        /// </summary>
        public bool longForm;

        /// <summary>
        /// Transforms the first field of ANY computed numerical type into a UI Toggle button Field respectively
        /// </summary>
        /// <param name="longForm">Switches between the short form and the long form UI Toggle buttons</param>
        public ToggleAttribute(bool longForm = false) => this.longForm = longForm;
    }

    /// <summary>
    /// Transforms a field based on value <br />
    /// With no Parameters, uses the Optional "Set on Destroy" attribute
    /// for a contextual destroy button. This saves you some code sometimes if it's the only use case.<br />
    /// With one parameter, you provide a propery or method local to the class with the same return type as Boolean.<br />
    /// With two parameters, you provide the boolean value being compared against to display the field.<br />
    /// If conditions don't match the true cases, it will be visible. <br />
    /// Colors and all other attributes apply.
    /// </summary>
    public class ToggledAttribute : PropertyAttribute
    {
        /// <summary>
        /// The named variable chosen to enable this field
        /// </summary>
        public readonly string variablePath;
        
        /// <summary>
        /// Whether the use forced state is active
        /// </summary>
        public readonly bool useForcedState;
        
        /// <summary>
        /// if the state is forced, this decides the state of the field visibility
        /// </summary>
        public readonly bool forcedState = true;
        
        /// <summary>
        /// Switches between long form and compact toggle fields
        /// </summary>
        public readonly bool longForm;
        
        /// <summary>
        /// Transforms the first field of ANY computed numerical type into a UI Toggle button Field respectively
        /// </summary>
        /// <param name="variableName">The named variable chosen to enable this field</param>
        /// <param name="longForm">Switches between long form and compact toggle fields</param>
        public ToggledAttribute(string variableName, bool longForm = false)
        {
            // forcedState keeps its initializer value of true and useForcedState stays false on
            // this path.
            this.variablePath = variableName;
            this.longForm = longForm;
        }
        
        /// <summary>
        /// Transforms the first field of ANY computed numerical type into a UI Toggle button Field respectively
        /// </summary>
        /// <param name="forcedState">if the state is forced, this decides the state of the field visibility</param>
        /// <param name="longForm">Switches between long form and compact toggle fields</param>
        public ToggledAttribute(bool forcedState, bool longForm = false)
        {
            // variablePath is set to null so that only the forced state is given on this path.
            this.variablePath = null;
            this.useForcedState = true;
            this.forcedState = forcedState;
            this.longForm = longForm;
        }
    }

    /// <summary>
    /// transforms a boolean field into a UI bool with custom toggle labels
    /// </summary>
    public class ToggleTabsAttribute : PropertyAttribute
    {
        /// <summary>
        /// the label to show when given the state of true
        /// </summary>
        public string labelTrue = "TRUE";
        
        /// <summary>
        /// the label to show when given the state of false
        /// </summary>
        public string labelFalse = "FALSE";
        
        /// <summary>
        /// Allow scroll wheel repeat scroll to toggle back and forth (experimental)
        /// </summary>
        public bool rollover;

        /// <summary>
        /// For older versions of unity that don't support padding on the inspector, <br />
        /// setting this to true will force the button size to be smaller.
        /// </summary>
        public bool smallFont;
        
        /// <summary>
        /// transforms a boolean field into a UI bool with custom toggle labels
        /// </summary>
        /// <param name="labelTrue">the label to show when given the state of true</param>
        /// <param name="labelFalse">the label to show when given the state of false</param>
        /// <param name="rollover">Allow scroll wheel repeat scroll to toggle back and forth (experimental)</param>
        /// <param name="smallFont">
        /// For older versions of unity that don't support padding on the inspector, <br />
        /// setting this to true will force the button size to be smaller.
        /// </param>
        public ToggleTabsAttribute(string labelTrue, string labelFalse, bool rollover = false, bool smallFont = false)
        {
            // These assignments override the field initializers; null labels are stored as given.
            this.labelTrue = labelTrue;
            this.labelFalse = labelFalse;
            this.rollover = rollover;
            this.smallFont = smallFont;
        }

        /// <summary>
        /// transforms a boolean field into a UI bool with custom toggle labels
        /// </summary>
        /// <param name="labelKey">One of three keys: "TF", "OO", "YN"</param>
        /// <param name="rollover">Allow scroll wheel repeat scroll to toggle back and forth (experimental)</param>
        /// <param name="smallFont">
        /// For older versions of unity that don't support padding on the inspector, <br />
        /// setting this to true will force the button size to be smaller.
        /// </param>
        public ToggleTabsAttribute(string labelKey = "TF", bool rollover = false, bool smallFont = false)
        {
            // [ToggleTabs()] and [ToggleTabs("OO")] bind here. Two strings select the other
            // constructor, because this one needs a bool second argument.
            this.rollover = rollover;
            this.smallFont = smallFont;

            Labels t;

            try
            {
                // Enum.Parse is case-sensitive and also accepts numeric strings. "oo" fails and
                // falls back to TF, "1" gives OO, and "7" parses without error to an undefined
                // value.
                t = (Labels)Enum.Parse(typeof(Labels), labelKey);
            }
            catch
            {
                // A null key raises ArgumentNullException, and an empty or unknown name raises
                // ArgumentException; all of these map to TF.
                t = Labels.TF;
            }

            SetLabels(t);
        }

        /// <summary>
        /// Localization Key labels
        /// </summary>
        public enum Labels { 
            /// <summary> true | false </summary>
            TF, 
            /// <summary> on | off </summary>
            OO, 
            /// <summary> yes | no </summary>
            YN 
        }
            
        #region internal methods
        private void SetLabels (Labels label)
        {
            // There is no default case. An undefined value leaves the labels at their initializer
            // values TRUE and FALSE.
            switch (label)
            {
                case Labels.TF:
                    this.labelTrue = "TRUE";
                    this.labelFalse = "FALSE";
                    break;
                case Labels.OO:
                    this.labelTrue = "ON";
                    this.labelFalse = "OFF"; 
                    break;
                case Labels.YN:
                    this.labelTrue = "YES";
                    this.labelFalse = "NO";
                    break;
            }
        }
        #endregion
    }
    
    /// <summary>
    /// Assigns a tuple-based inspector drawer index to the tuple struct <br />
    /// Fields and Properties must be serializabale tojson when tuplized (name with :keyvalue) and
    /// is automatically discovered. <br />
    /// POCO's do not have to inherit UnityEngine.Object, but they cannot specify unity-specific types<br />
    /// like references (game object, asset...). Attributes cannot use any other C# type that is not
    /// recognized by the Unity Engine Serializer. Try using JsonUtility to test an attribute strategy.
    /// </summary>
    public class TupleAttribute : PropertyAttribute
    {
        /// <summary>
        /// Assigns a tuple-based inspector drawer index to the tuple struct <br />
        /// Fields and Properties must be serializabale tojson when tuplized (name with :keyvalue) and
        /// is automatically discovered. <br />
        /// POCO's do not have to inherit UnityEngine.Object, but they cannot specify unity-specific types<br />
        /// like references (game object, asset...). Attributes cannot use any other C# type that is not
        /// recognized by the Unity Engine Serializer. Try using JsonUtility to test an attribute strategy.
        /// </summary>
        public TupleAttribute() { }
    }
    
    /// <summary>
    /// conditionally formats an error HelpBox message based on the validator method matching the bool signature. <br />
    /// type defaults to property home, but you can specify a different type or object <br />
    /// Each Callback is invoked every repaint for these targets.<br />
    /// Error,Warn,Normal
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ValidateAttribute : PropertyAttribute
    {
        ///<summary>callback contextual method name on its accompanying class</summary>
        public string methodName;
        
        /// <summary>
        /// conditionally formats an error HelpBox message based on the validator method matching the bool signature. <br />
        /// type defaults to property home, but you can specify a different type or object <br />
        /// Each Callback is invoked every repaint for these targets.<br />
        /// Error,Warn,Normal
        /// </summary>
        public ValidateAttribute(string methodName)
        {
            // Stored as a plain name; nothing here checks that the method exists or matches the
            // bool signature.
            this.methodName = methodName;
        }
    }
}
