// Stand-in for Daikon Forge GUI's data binding (dfPropertyBinding, dfComponentMemberInfo): while
// bound, the source member's value is copied to the target member every frame, as Daikon Forge
// does.
using System.Reflection;
using UnityEngine;

/// <summary>
/// Reads and writes a component member by reflection, as a property if one has that name or else as
/// a field; dfPropertyBinding copies DataSource's value into DataTarget each Update after Bind
/// finds both components set.
/// </summary>
public class dfComponentMemberInfo
{
    public Component Component;
    public string MemberName;

    const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    internal object GetValue()
    {
        var type = Component.GetType();
        var property = type.GetProperty(MemberName, Flags);
        return property != null ? property.GetValue(Component, null) : type.GetField(MemberName, Flags).GetValue(Component);
    }

    internal void SetValue(object value)
    {
        var type = Component.GetType();
        var property = type.GetProperty(MemberName, Flags);
        if (property != null)
            property.SetValue(Component, value, null);
        else
            type.GetField(MemberName, Flags).SetValue(Component, value);
    }
}

public class dfPropertyBinding : MonoBehaviour
{
    public dfComponentMemberInfo DataSource;
    public dfComponentMemberInfo DataTarget;
    bool bound;

    public void Bind()
    {
        bound = DataSource != null && DataSource.Component != null && DataTarget != null && DataTarget.Component != null;
    }

    public void Unbind()
    {
        bound = false;
    }

    void Update()
    {
        if (bound && DataSource.Component && DataTarget.Component)
            DataTarget.SetValue(DataSource.GetValue());
    }
}
