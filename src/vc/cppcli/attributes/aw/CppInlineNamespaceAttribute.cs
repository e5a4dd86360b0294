/*
 * Assembly-level attribute that takes a string, keeps nothing, and may be repeated.
 */
namespace vc.cppcli.attributes.aw {

	/// <summary>
	/// C++/CLIのインライン名前空間定義属性
	/// </summary>
	[System.AttributeUsage(System.AttributeTargets.Assembly, AllowMultiple=true )]
	internal class CppInlineNamespaceAttribute : System.Attribute {
		public CppInlineNamespaceAttribute(string Str) { }
	}
}
