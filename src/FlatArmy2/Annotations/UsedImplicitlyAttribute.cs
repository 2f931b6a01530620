using System;

namespace DalriVex.FlatArmy2.Annotations
{
    // Marks a member used only through reflection or bindings.
    [AttributeUsage(AttributeTargets.All)]
    public sealed class UsedImplicitlyAttribute : Attribute
    {
    }
}
