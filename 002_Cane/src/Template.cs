#pragma warning disable 169 // warning CS0169: field is never used
#pragma warning disable 219 // warning CS0219: variable assigned but never used
#pragma warning disable 414 // warning CS0414: field assigned but not used
#pragma warning disable 168 // warning CS0168: variable declared but not used 

namespace Cane {
    public partial class Template {

		/// <summary>
		/// Compiled node tree, built once and reused for every render; readonly, so it is never
		/// replaced after construction.
		/// </summary>
		private readonly TreeNode _compiled;
    }
}
