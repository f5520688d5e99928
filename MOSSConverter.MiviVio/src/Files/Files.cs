/*
 * Defines the contract for items that can be written to disk under a generated name, grouped by
 * FileCategory, and for holders that expose such items.
 */
using System;
using System.Collections.Generic;

namespace MOSSConverter.MiviVio.Files {
	public enum FileCategory { Unknown, Attachment, Object, Image }
	public interface IHasSavables {
		ICollection<ISavable> Files { get; }
	}
	public interface ISavable {
		void SaveTo(String sPath);
		FileCategory Category { get; }
		String OriginalFileName { get; }
		String UniqueFileName { get; }
	}
}
