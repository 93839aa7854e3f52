using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace CyveTor.Client.Win.Migrator.Infrastructure
{
  public static class FileHelper
  {
	public static async Task CopyAsync(string sourceFileName, string destinationFileName, bool overwrite,
		Action<long> progress,
		CancellationToken cancellationToken)
	{
		cancellationToken.ThrowIfCancellationRequested();

		// The source must already exist and is only read, so it may be read-only or open elsewhere; with
		// overwrite false an existing destination makes the open throw instead of being replaced.
		using (var source = File.Open(sourceFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
		using (var destination = overwrite
		  ? File.Open(destinationFileName, FileMode.Create)
		  : File.Open(destinationFileName, FileMode.CreateNew))
		{
		  // Checked again after both files are opened, so a cancel here can still leave an empty
		  // destination behind.
		  cancellationToken.ThrowIfCancellationRequested();

		  await source.CopyToAsync(destination, progress, cancellationToken);
		}
	}
  
	public static async Task CopyToAsync(this Stream source, Stream destination, Action<long> progress, CancellationToken cancellationToken)
	{
		cancellationToken.ThrowIfCancellationRequested();

		// Copies in 64 KB chunks, so a 200 KB file reports progress four times: 65536, 131072,
		// 196608, 204800.
		var buffer = new byte[64 * 1024];
	  
		long copied = 0L;
		int read;
	  
		while ((read = await source.ReadAsync(buffer, 0, buffer.Length, cancellationToken).ConfigureAwait(false)) > 0)
		{
		  await destination.WriteAsync(buffer, 0, read, cancellationToken).ConfigureAwait(false);
		
		  copied += read;
		  // Reports the running total of bytes copied, not the size of the last chunk.
		  progress?.Invoke(copied);
		}
	}
  }
}
