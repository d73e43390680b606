using System;
using System.Collections;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// One running unzip. m_totalCount is the number of entries in the zip, known once the zip is
/// opened; m_decomplessCount counts the entries written so far. One entry is written per frame, and
/// the succeeded callback gets this proxy after the last one.
/// </summary>
public class ZipProxy
{
	public int m_totalCount;
	public int m_decomplessCount;

	private string zipPath;
	private string outputDir;
	private Action<object> succeededCallback;
	private Action<Exception> failedCallback;

	public ZipProxy(string zipPath, string outputDir, Action<object> succeededCallback, Action<Exception> failedCallback)
	{
		this.zipPath = zipPath;
		this.outputDir = outputDir;
		this.succeededCallback = succeededCallback;
		this.failedCallback = failedCallback;
	}

	public IEnumerator Uncompless()
	{
		ZipFile zip = null;
		Exception error = null;
		try {
			zip = new ZipFile(zipPath);
			m_totalCount = (int)zip.Count;
		} catch (Exception e) {
			error = e;
		}

		// A yield cannot sit inside a try block with a catch, so each entry is written in its own
		// call and the loop stops at the first failure.
		while (error == null && m_decomplessCount < m_totalCount) {
			error = Extract(zip, zip[m_decomplessCount]);
			if (error == null) {
				m_decomplessCount++;
				yield return null;
			}
		}

		if (zip != null) {
			zip.Close();
		}
		if (error != null) {
			Logger.warn("{0}", error.Message);
			if (failedCallback != null) {
				failedCallback(error);
			}
		} else if (succeededCallback != null) {
			succeededCallback(this);
		}
	}

	/// <summary>
	/// Entry names keep their folders, so "a/b.png" lands in outputDir/a/b.png; an existing file is
	/// overwritten.
	/// </summary>
	private Exception Extract(ZipFile zip, ZipEntry entry)
	{
		try {
			string path = Path.Combine(outputDir, entry.Name);
			if (entry.IsDirectory) {
				Directory.CreateDirectory(path);
				return null;
			}
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			using (Stream input = zip.GetInputStream(entry))
			using (FileStream output = File.Create(path)) {
				input.CopyTo(output);
			}
			return null;
		} catch (Exception e) {
			return e;
		}
	}
}
