/*
 * Exception that carries an optional file location; the constructors without a FileDescriptor
 * leave it as FileDescriptor.Empty, which ValidationEngine checks to decide whether to log a
 * location.
 */
using System;
using System.Runtime.Serialization;

namespace Elratix.Aps.Tools.Lint {
	public class ValidationException : LintException {
		readonly FileDescriptor _fileDescriptor = Elratix.Aps.Tools.FileDescriptor.Empty;
		public ValidationException (String message) : base (message) {}
		public ValidationException (String message, FileDescriptor fileDescriptor) : base (message) {
			this._fileDescriptor = fileDescriptor;
		}
		public ValidationException (String message, FileDescriptor fileDescriptor, Exception innerException) : base (message, innerException) {
			this._fileDescriptor = fileDescriptor;
		}
		public ValidationException (String message, Exception innerException) : base (message, innerException) {}
		/// <summary>
		/// Only base exception state is restored here, so FileDescriptor stays Empty after
		/// deserialization.
		/// </summary>
		public ValidationException (SerializationInfo info, StreamingContext context) : base (info, context) {}
		public FileDescriptor FileDescriptor {
			get {
				return _fileDescriptor;
			}
		}
		
	}
}
