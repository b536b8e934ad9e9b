/*
 * Reads and writes whole files in a folder chosen by platform. Android uses only the file name
 * under Application.persistentDataPath, iPhone uses filePath under persistentDataPath, and other
 * platforms use filePath under Application.dataPath. The iPhone and default branches create the
 * folder if it is missing. Writers delete any existing file first, and WriteToPNGIMage returns the
 * full path it wrote.
 */
using UnityEngine;

using System.IO;

public class FileIO
{
	/// <summary>
	/// Returns the whole text of the file. Each branch opens with FileMode.OpenOrCreate, so a
	/// missing file is created empty and the result is an empty string, not an error.
	/// </summary>
	public static string GetFileString(string filePath, string filename)
	{
		
		switch(Application.platform ) {
			case RuntimePlatform.Android:
			// On Android the filePath argument plays no part; the file sits directly in
			// persistentDataPath.
			string path = string.Format("{0}/{1}", Application.persistentDataPath,filename); 
			FileInfo info = new FileInfo(path);
			
			FileStream fs = new FileStream(path, FileMode.OpenOrCreate);
			if(fs != null) {
				StreamReader sr = new StreamReader(fs);
				string fileString = sr.ReadToEnd();
				// Closing the reader also closes the underlying FileStream.
				sr.Close();
				return fileString;
			}
			break;
			
			case RuntimePlatform.IPhonePlayer:
			string androidStreamingPath = string.Format("{0}/{1}", Application.persistentDataPath,filePath);                       
			DirectoryInfo androidDir = new DirectoryInfo(androidStreamingPath);
			
			// The folder must exist first, because FileStream throws DirectoryNotFoundException
			// when the directory is missing.
			if(!androidDir.Exists)
				androidDir.Create();
			
			string androidFilePath = string.Format("{0}/{1}", androidStreamingPath, filename);
			FileStream androidFs = new FileStream(androidFilePath, FileMode.OpenOrCreate);
			
			if(androidFs != null) {
				StreamReader androidSr = new StreamReader(androidFs);
				string fileString = androidSr.ReadToEnd();
				androidSr.Close();
				return fileString;
			}
			break;
			
			default:
			// Application.dataPath is the player's data folder, and the Assets folder in the
			// Editor, so Editor and desktop files land there.
			string dataPath = string.Format("{0}/{1}", Application.dataPath, filePath);              
			DirectoryInfo defaultDir = new DirectoryInfo(dataPath);
			
			if(!defaultDir.Exists)
				defaultDir.Create();
			
			string dataFilePath = string.Format("{0}/{1}", dataPath, filename);
			FileStream fsDefault = new FileStream(dataFilePath, FileMode.OpenOrCreate);
			if(fsDefault != null) {
				StreamReader srDefulat = new StreamReader(fsDefault);
				string fileString = srDefulat.ReadToEnd();
				srDefulat.Close();
				return fileString;
			}
			break;
		}
		return null;
	}
	
	
	/// <summary>
	/// Replaces the file's content with writeValue. The old file is deleted first because
	/// OpenOrCreate does not truncate, so shorter text written over a longer file would leave old
	/// bytes at the end.
	/// </summary>
	public static void WriteTextFile(string filepath, string filename, string writeValue)
	{
		
		switch(Application.platform ) {
			case RuntimePlatform.Android:
			string path = string.Format("{0}/{1}", Application.persistentDataPath, filename);
			FileInfo info = new FileInfo(path);
			
			if(info.Exists)
				info.Delete();
			
			FileStream fs = new FileStream(path, FileMode.OpenOrCreate);
			if(fs != null) {
				StreamWriter sw = new StreamWriter(fs);
				sw.Write(writeValue);                       
				// Close flushes the writer's buffer and releases the stream; without it the text
				// may never reach the file.
				sw.Close();
			}
			break;
			
			case RuntimePlatform.IPhonePlayer:
			string androidStreamingPath = string.Format("{0}/{1}", Application.persistentDataPath,filepath);                       
			DirectoryInfo androidDir = new DirectoryInfo(androidStreamingPath);
			
			if(!androidDir.Exists)
				androidDir.Create();
			
			string groomFilePath = string.Format("{0}/{1}", androidStreamingPath, filename);
			FileInfo androidInfo = new FileInfo(groomFilePath);
			
			if(androidInfo.Exists)
				androidInfo.Delete();
			
			FileStream androidFs = new FileStream(groomFilePath, FileMode.OpenOrCreate);
			if(androidFs != null) {
				StreamWriter androidSw = new StreamWriter(androidFs);
				androidSw.Write(writeValue);                       
				androidSw.Close();
			}
			break;
			
			default:
			string dataPath = string.Format("{0}/{1}", Application.dataPath, filepath);              
			DirectoryInfo defaultDir = new DirectoryInfo(dataPath);
			
			if(!defaultDir.Exists)
				defaultDir.Create();
			
			string dataFilePath = string.Format("{0}/{1}", dataPath, filename);
			FileInfo defaultInfo = new FileInfo(dataFilePath);
			
			if(defaultInfo.Exists)
				defaultInfo.Delete();
			
			FileStream fsDefault = new FileStream(dataFilePath, FileMode.OpenOrCreate);
			if(fsDefault != null) {
				StreamWriter srDefulat = new StreamWriter(fsDefault);
				srDefulat.Write(writeValue);
				srDefulat.Close();
			}
			break;        
		}
	}
	
	/// <summary>
	/// Writes filebyte as the whole file and returns the path used. The path is built per platform
	/// the same way as in the other two methods.
	/// </summary>
	public static string WriteToPNGIMage(string filepath, string filename, byte[] filebyte) {
		
		switch(Application.platform ) {
			case RuntimePlatform.Android:
			string path = string.Format("{0}/{1}", Application.persistentDataPath, filename);
			FileInfo info = new FileInfo(path);
			
			if(info.Exists)
				info.Delete();
			
			File.WriteAllBytes(path, filebyte);                       
			return path;
			
			case RuntimePlatform.IPhonePlayer:
			string androidStreamingPath = string.Format("{0}/{1}", Application.persistentDataPath,filepath);                       
			DirectoryInfo androidDir = new DirectoryInfo(androidStreamingPath);
			
			if(!androidDir.Exists)
				androidDir.Create();
			
			string groomFilePath = string.Format("{0}/{1}", androidStreamingPath, filename);
			FileInfo androidInfo = new FileInfo(groomFilePath);
			
			if(androidInfo.Exists)
				androidInfo.Delete();
			
			File.WriteAllBytes(groomFilePath, filebyte);
			
			return groomFilePath;
			
			default:
			string dataPath = string.Format("{0}/{1}", Application.dataPath, filepath);              
			DirectoryInfo defaultDir = new DirectoryInfo(dataPath);
			
			if(!defaultDir.Exists)
				defaultDir.Create();
			
			string dataFilePath = string.Format("{0}/{1}", dataPath, filename);
			FileInfo defaultInfo = new FileInfo(dataFilePath);
			
			if(defaultInfo.Exists)
				defaultInfo.Delete();
			
			File.WriteAllBytes(dataFilePath, filebyte);   
			
			return dataFilePath;
		}
	}
}
