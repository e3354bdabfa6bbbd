// Stand-in for the Beebyte Obfuscator's [SkipRename] marker (keeps a name out of obfuscation at build time);
// it has no effect at run time.
using System;

namespace Beebyte.Obfuscator {
	[AttributeUsage(AttributeTargets.All)]
	public class SkipRenameAttribute : Attribute {}
}
