using System;
using System.Threading.Tasks;

namespace GraphMail
{
	/// <summary>
	/// The JSON reader and writer of the async engine: JsonDocument. The
	/// parts finish at once; they return tasks because the engine awaits them.
	/// </summary>
	internal sealed class ContactStore : JsonDocument
	{
		public ContactStore(object owner, object context) : base(owner, context)
		{
		}

		/// <summary>
		/// Resets the document.
		/// </summary>
		public new Task z() { v(); return Task.CompletedTask; }

		public void k(bool value) { base.s(value); }

		public void H(int value) { A(value); }

		/// <summary>
		/// Adds text to parse (the sync j(text)).
		/// </summary>
		public new void M(string text) { j(text); }

		public Task XX() { d(); return Task.CompletedTask; }

		/// <summary>
		/// Moves the cursor to the path when it exists and tells whether it did.
		/// </summary>
		public Task<bool> q(string path) { return Task.FromResult(d(path)); }

		/// <summary>
		/// Moves the cursor; a path that does not exist throws.
		/// </summary>
		public void e(string path)
		{
			try
			{
				u(path);
			}
			catch (MailException error)
			{
				throw CloudMailException2.From(error);
			}
		}

		public string A() { return t(); }

		/// <summary>
		/// The node at the cursor.
		/// </summary>
		public new FolderInfo p() { return I(); }

		/// <summary>
		/// The whole parsed text.
		/// </summary>
		public string X() { return O(); }

		public Task Xu() { base.p(); return Task.CompletedTask; }

		public Task XV() { base.q(); return Task.CompletedTask; }

		public Task XO() { c(); return Task.CompletedTask; }

		public Task XH() { base.z(); return Task.CompletedTask; }

		public Task L(string name) { b(name); return Task.CompletedTask; }

		public Task G(string name, string value, int valueType) { u(name, value, valueType); return Task.CompletedTask; }

		public new Task s(string value, int valueType) { base.s(value, valueType); return Task.CompletedTask; }

		/// <summary>
		/// Replaces everything written with the given JSON text.
		/// </summary>
		public new Task X(string json) { base.M(json); return Task.CompletedTask; }

		/// <summary>
		/// The JSON written so far.
		/// </summary>
		public string u() { return r(); }

		public string GetXPath() { return w(); }

		public void SetXPath(string path) { e(path); }

		public string GetXText() { return t(); }

		public int GetChildCount() { return L(); }

		public ItemList GetChildren() { return j(); }

		public string GetXElement() { return H(); }

		public string GetXParent() { return base.s(); }

		public string GetXSubTree() { return n(); }
	}
}
