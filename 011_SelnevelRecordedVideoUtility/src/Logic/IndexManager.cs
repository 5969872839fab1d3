using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Selnevel.RecordedVideoUtility.Logic
{
	/// <summary>
	/// Index of the recordings downloaded from one camera: file id → downloaded file. It is kept
	/// as "id TAB path" lines in the camera's download folder.
	/// </summary>
	class IndexManager
	{
		public const string INDEX_FILE_NAME = "index.txt";

		private Dictionary<string, string> index = new Dictionary<string, string>();

		// Saved from the power-event thread as well as the UI thread
		private object lockObject = new object();

		/// <summary>
		/// Reads the index of a download folder; a folder without one gives an empty index
		/// </summary>
		public void LoadIndex(string folderPath)
		{
			string indexPath = Path.Combine(folderPath, INDEX_FILE_NAME);
			lock (lockObject)
			{
				index.Clear();
				if (File.Exists(indexPath))
				{
					foreach (string line in File.ReadAllLines(indexPath, Encoding.UTF8))
					{
						string[] fields = line.Split('\t');
						if (fields.Length == 2)
						{
							index[fields[0]] = fields[1];
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes the index into a download folder
		/// </summary>
		public void SaveIndex(string folderPath)
		{
			lock (lockObject)
			{
				// Nothing downloaded yet: no folder is made for an empty index.
				if (index.Count == 0 && !Directory.Exists(folderPath))
				{
					return;
				}
				Directory.CreateDirectory(folderPath);

				List<string> lines = new List<string>();
				foreach (KeyValuePair<string, string> entry in index)
				{
					lines.Add(entry.Key + "\t" + entry.Value);
				}
				File.WriteAllLines(Path.Combine(folderPath, INDEX_FILE_NAME), lines, Encoding.UTF8);
			}
		}

		/// <summary>
		/// Records a downloaded recording
		/// </summary>
		public void Add(string id, string filePath)
		{
			lock (lockObject)
			{
				index[id] = filePath;
			}
		}

		/// <summary>
		/// Downloaded file of a recording, or null
		/// </summary>
		public string GetFilePath(string id)
		{
			lock (lockObject)
			{
				string filePath;
				return index.TryGetValue(id, out filePath) ? filePath : null;
			}
		}
	}
}
