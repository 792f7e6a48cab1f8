using System;

/// <summary>
/// Marks a property or field that JsonSerializer writes under Key; ContainerType is the element
/// type of a Container list or dictionary.
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class JsonSerializableAttribute : Attribute
{

    public JsonSerializableAttribute(string key, JsonOption option = JsonOption.None, Type containerType = null)
    {
        this.Key = key;
        this.Option = option;
        this.ContainerType = containerType;
    }

    public string Key { get; private set; }

    public JsonOption Option { get; private set; }

    public Type ContainerType { get; private set; }
}
