/*
 * Attributes that tree object classes and their properties carry: what children they take and
 * how many, the add-node prompt, default intervals, and hints for the property editors.
 */
using System;

namespace SDK.Attributes
{
  [AttributeUsage(AttributeTargets.Class)]
  public class ChildTypeAttribute : Attribute
  {
    public TreeObjectChildType ChildType { get; private set; }

    public ChildTypeAttribute(TreeObjectChildType childType)
    {
      ChildType = childType;
    }
  }

  [AttributeUsage(AttributeTargets.Class)]
  public class MinimumChildCountAttribute : Attribute
  {
    public int Count { get; private set; }

    public MinimumChildCountAttribute(int count)
    {
      Count = count;
    }
  }

  [AttributeUsage(AttributeTargets.Class)]
  public class MaximumChildCountAttribute : Attribute
  {
    public int Count { get; private set; }

    public MaximumChildCountAttribute(int count)
    {
      Count = count;
    }
  }

  /// <summary>
  /// The text of the node that adds a child.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class)]
  public class AttachmentPromptAttribute : Attribute
  {
    public string Prompt { get; private set; }

    public AttachmentPromptAttribute(string prompt)
    {
      Prompt = prompt;
    }
  }

  /// <summary>
  /// The starting value of an Interval property, in its text form such as "5 Seconds".
  /// </summary>
  [AttributeUsage(AttributeTargets.Property)]
  public class DefaultIntervalAttribute : Attribute
  {
    public string Value { get; private set; }

    public DefaultIntervalAttribute(string value)
    {
      Value = value;
    }
  }

  /// <summary>
  /// The template editor opens this property with several lines.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property)]
  public class MultiLineAttribute : Attribute
  {
  }

  /// <summary>
  /// The title of the file dialog that edits this property.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property)]
  public class PathDescriptionAttribute : Attribute
  {
    public string Description { get; private set; }

    public PathDescriptionAttribute(string description)
    {
      Description = description;
    }
  }

  /// <summary>
  /// The filter of the file dialog that edits this property.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property)]
  public class PathFilterAttribute : Attribute
  {
    public string Filter { get; private set; }

    public PathFilterAttribute(string filter)
    {
      Filter = filter;
    }
  }
}
