using System;
using System.IO;

using Trinet.Core.IO.Ntfs;

namespace NTFS
{

	/// <summary>
	/// System.IO.FileInfo-like NTFS stream information.
	/// </summary>
	public sealed class StreamInfo
	{
		/// <summary>
		/// Every member delegates to this wrapped Trinet.Core.IO.Ntfs stream info.
		/// </summary>
		private readonly AlternateDataStreamInfo _stream;

		internal StreamInfo(AlternateDataStreamInfo stream)
		{
			this._stream = stream;
		}

		/// <summary>
		/// Gets the name of the stream.
		/// </summary>
		public string Name
		{
			get { return this._stream.Name; }
		}

		/// <summary>
		/// Gets the size of the stream.
		/// </summary>
		public long Size
		{
			get { return this._stream.Size; }
		}

		public override int GetHashCode()
		{
			return this._stream.GetHashCode();
		}

		/// <summary>
		/// Returns the fully qualified name, the stream name.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return this._stream.ToString();
		}

		/// <summary>
		/// Determines whether two Object instances that are not null are equal.
		/// </summary>
		/// <param name="obj">The object to compare with the current object.</param>
		/// <returns>
		/// true if the specified object is equal to the current object; otherwise, false.
		/// </returns>
		public override bool Equals(object obj)
		{
			// Accepts another StreamInfo, an AlternateDataStreamInfo, or a string compared with
			// FullPath ignoring case. A string's own Equals still returns false for a StreamInfo.
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;

			StreamInfo stream = obj as StreamInfo;
			if (stream != null) return this._stream.Equals(stream._stream);

			AlternateDataStreamInfo info = obj as AlternateDataStreamInfo;
			if (info != null) return this._stream.Equals(info);

			string name = obj as string;
			return name != null && String.Equals(name, this._stream.FullPath, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Opens a stream with the specified mode, access, and sharing options.
		/// </summary>
		/// <param name="mode"></param>
		/// <param name="access"></param>
		/// <param name="share"></param>
		/// <returns>A <see cref="FileStream"/> object with specified mode, access, and sharing options.</returns>
		public FileStream Open(FileMode mode, FileAccess access, FileShare share)
		{
			return this._stream.Open(mode, access, share);
		}

		/// <summary>
		/// Opens a stream with the specified mode and access with no sharing options.
		/// </summary>
		/// <param name="mode"></param>
		/// <param name="access"></param>
		/// <returns>A <see cref="FileStream"/> object with specified <paramref name="mode"/> and access options.</returns>
		public FileStream Open(FileMode mode, FileAccess access)
		{
			// Without a FileShare argument the stream is opened exclusively.
			return Open(mode, access, FileShare.None);
		}

		public FileStream Open(FileMode mode)
		{
			return Open(mode, FileAccess.ReadWrite, FileShare.None);
		}

		/// <summary>
		/// Creates the stream if it does not exist yet and opens it for exclusive read and write.
		/// </summary>
		public FileStream Open()
		{
			return Open(FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
		}

		public bool Delete()
		{
			return this._stream.Delete();
		}
	}
}
