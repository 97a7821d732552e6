/*
 * Holds one list entry's identifier, name, index, kind, path and hint through paired setters and
 * getters, with no validation or conversion.
 */
namespace GraphMail {
	internal sealed class ListItemRecord : DataRecord {

		public void SetIdentifier(string value) {
			identifier = value;
		}

		public void SetName(string value) {
			name = value;
		}

		public void SetIndex(int value) {
			index = value;
		}

		public void SetKind(string value) {
			kind = value;
		}

		public void SetPath(string value) {
			path = value;
		}

		public void SetHint(string value) {
			hint = value;
		}

		public string GetIdentifier() {
			return identifier;
		}

		public string GetName() {
			return name;
		}

		public string GetPath() {
			return path;
		}

		public string GetKind() {
			return kind;
		}

		public int GetIndex() {
			return index;
		}

		public string GetHint() {
			return hint;
		}

		/// <summary>
		/// The strings stay null and index stays 0 until their setters are called, and each setter
		/// stores whatever it is given, null included.
		/// </summary>
		private string identifier;
		private string name;
		private string kind;
		private string path;
		private string hint;
		private int index;
	}

}
