// Stand-in for MackySoft SerializeReferenceExtensions: the [SubclassSelector] inspector attribute.
using System;
using UnityEngine;

/// <summary>Lets the inspector pick the concrete type of a [SerializeReference] field; holds nothing here.</summary>
[AttributeUsage(AttributeTargets.Field)]
public sealed class SubclassSelectorAttribute : PropertyAttribute
{
}

namespace MackySoft.SerializeReferenceExtensions
{
    internal static class NamespaceMarker { }
}
