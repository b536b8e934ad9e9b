/*
 * Exposes a SortType from a serialized field as a bindable value.
 */
using UnityEngine;
using Slash.Unity.DataBind.Core.Presentation;

public class SortTypeProvider : SerializeFieldProvider<SortType>
{
}
