/*
 * Holds short string codes that name the kinds of file storage.
 */
using DorriNo.Common.Autofac;

namespace RalvoRix.Services
{
	public class FileStorageType
	{
		public const string FirmwareStorage = "fw";
		public const string VariantStorage = "var";
		public const string LocalDiskStorage = "ld";
	}
}
