// Stand-in for the Slash data-binding plugin (Slash.Unity.DataBind.UI.Unity.Commands): the command that a button's
// click calls: the method at its path in the context above it, with its arguments (constants or bound values).
using System;
using System.Linq;
using System.Reflection;
using Slash.Unity.DataBind.Core.Presentation;
using UnityEngine;
using UnityEngine.UI;

namespace Slash.Unity.DataBind.UI.Unity.Commands
{
	public class ButtonClickCommand : MonoBehaviour
	{
		public string Path = "";
		public DataBinding[] Arguments = new DataBinding[0];
		public Button Target;

		protected virtual void Awake()
		{
			if (Target == null) Target = GetComponent<Button>();
			Target.onClick.AddListener(Invoke);
		}

		protected virtual void OnEnable()
		{
			foreach (var argument in Arguments) argument.Init(gameObject);
		}

		protected virtual void OnDisable()
		{
			foreach (var argument in Arguments) argument.Deinit();
		}

		void Invoke()
		{
			var holder = ContextHolder.Of(gameObject);
			var context = holder == null ? null : holder.Context;
			if (context == null) return;
			var method = context.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
				.FirstOrDefault(m => m.Name == Path && m.GetParameters().Length == Arguments.Length);
			if (method == null) { Debug.LogWarning("ButtonClickCommand: no method " + Path + " on " + context.GetType().Name); return; }
			var parameters = method.GetParameters();
			method.Invoke(context, Arguments.Select((a, i) => Convert(a.GetValue<object>(), parameters[i].ParameterType)).ToArray());
		}

		static object Convert(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value)) return value;
			if (type.IsEnum) return Enum.Parse(type, value.ToString());
			return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
