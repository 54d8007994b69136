/*
 * Declares LegacySystem.IO.File, a class with only an empty constructor.
 */
using UnityEngine;
using System.IO;

namespace LegacySystem {
	namespace IO {
		public class File {
			public File() {}
		}
	}
}
