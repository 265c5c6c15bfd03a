// Stand-in for NodeCanvas (ParadoxNotion.Design): the editor attributes on tasks and fields; they hold their text only.
using System;

namespace ParadoxNotion.Design
{
    /// <summary>The name a task shows in the editor.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class NameAttribute : Attribute
    {
        public readonly string name;

        public NameAttribute(string name)
        {
            this.name = name;
        }
    }

    /// <summary>The menu category of a task.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CategoryAttribute : Attribute
    {
        public readonly string category;

        public CategoryAttribute(string category)
        {
            this.category = category;
        }
    }

    /// <summary>The description of a task.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DescriptionAttribute : Attribute
    {
        public readonly string description;

        public DescriptionAttribute(string description)
        {
            this.description = description;
        }
    }

    /// <summary>Marks a field the editor wants filled.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class RequiredFieldAttribute : Attribute
    {
    }

    /// <summary>A header above a field in the editor.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public readonly string title;

        public HeaderAttribute(string title)
        {
            this.title = title;
        }
    }
}
