using UnityEngine;

namespace Jalriren.Util
{
    /// <summary>
    /// Marks a string field as the name of a sorting layer, so the editor offers the project's
    /// sorting layers for it instead of free text.
    /// </summary>
    public sealed class SortingLayerNameAttribute : PropertyAttribute
    {
        /// <summary>
        /// Whether the "Default" layer is among the choices.
        /// </summary>
        public readonly bool includeDefault;

        public SortingLayerNameAttribute(bool includeDefault)
        {
            this.includeDefault = includeDefault;
        }
    }
}
