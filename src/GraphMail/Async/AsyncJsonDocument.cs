using System;
using System.Threading.Tasks;

namespace GraphMail
{
	/// <summary>
	/// The JSON reader and writer of the async engine: JsonDocument. The
	/// parts finish at once; they return tasks because the engine awaits them.
	/// </summary>
	internal sealed class AsyncJsonDocument : JsonDocument
	{
		public AsyncJsonDocument(object owner, object context) : base(owner, context)
		{
		}

		/// <summary>
		/// Resets the document.
		/// </summary>
		public Task ResetAsync() { Reset(); return Task.CompletedTask; }

		public Task ParseAsync() { ParseInput(); return Task.CompletedTask; }

		/// <summary>
		/// Moves the cursor to the path when it exists and tells whether it did.
		/// </summary>
		public Task<bool> TryMoveToAsync(string path) { return Task.FromResult(TryMoveTo(path)); }

		/// <summary>
		/// Moves the cursor; a path that does not exist throws.
		/// </summary>
		public void MoveTo(string path)
		{
			try
			{
				base.MoveTo(path);
			}
			catch (MailException error)
			{
				throw AsyncMailException.From(error);
			}
		}

		public Task OpenObjectAsync() { base.StartObject(); return Task.CompletedTask; }

		public Task CloseObjectAsync() { base.EndObject(); return Task.CompletedTask; }

		public Task OpenArrayAsync() { StartArray(); return Task.CompletedTask; }

		public Task CloseArrayAsync() { base.EndArray(); return Task.CompletedTask; }

		public Task WriteNameAsync(string name) { WriteName(name); return Task.CompletedTask; }

		public Task WriteMemberAsync(string name, string value, int valueType) { WriteMember(name, value, valueType); return Task.CompletedTask; }

		public Task WriteValueAsync(string value, int valueType) { base.WriteValue(value, valueType); return Task.CompletedTask; }

		/// <summary>
		/// Replaces everything written with the given JSON text.
		/// </summary>
		public Task ReplaceOutputAsync(string json) { base.SetOutput(json); return Task.CompletedTask; }
	}
}
