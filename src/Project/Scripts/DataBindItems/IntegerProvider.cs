/*
 * Exposes an int from a serialized field as a bindable value.
 */
using UnityEngine;
using Slash.Unity.DataBind.Core.Presentation;

public class IntegerProvider : SerializeFieldProvider<int>
{
}
