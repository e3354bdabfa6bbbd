/*
 * Holds a method name, a button label and argument values set on a field, for a property drawer
 * that shows a button. Several may be stacked on one field, and the values are fixed after
 * construction.
 */
using System;
using UnityEngine;

namespace Jalriren.SceneController
{
    /// <summary>
    /// PropertyDrawerで任意のボタンを表示させるためのAttribute
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
    public sealed class ButtonAttribute : PropertyAttribute
    {
        public ButtonAttribute(string function, string name, params object[] parameters)
        {
            this.Function = function;
            this.Name = name;
            this.Parameters = parameters;
        }

        public string Function { get; private set; }
        public string Name { get; private set; }
        public object[] Parameters { get; private set; }

    }
}
