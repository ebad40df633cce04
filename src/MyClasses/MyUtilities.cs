/*
 * Static helpers for finding scene objects, hashing files, filling placeholders in text, parsing
 * delimited strings into arrays and vectors, and starting background threads. Each method stands
 * alone. The only shared state is a few static StringBuilders, which ReplaceTextMacros and the
 * array-to-string converters clear and reuse on every call. Their results are always copied out
 * with ToString before returning.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Threading;

namespace MyClasses
{
	public static class MyUtilities
	{
		public static void DrawDebugLine(Vector3 from, Vector3 to, Color color, float duration = 10)
		{
		}
		
		public static void DrawDebugLine(Vector3 from, Vector3 direction, float distance, Color color, float duration = 10)
		{
		}

		public static void DrawDebugCircle(Vector3 position, Vector3 up, float radius, Color color, float duration = 10)
		{
		}

		public static void DrawDebugArc(Vector3 position,  Vector3 forward, Vector3 up, float radius, float arcAngle, Color color, float duration = 10)
		{
		}

		/// <summary>
		/// Searches only the root objects of the active scene and returns the first one whose name
		/// matches exactly, or null.
		/// </summary>
		public static GameObject FindRootObject(string name)
		{
			GameObject[] roots = UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects();
			if (roots != null)
			{
				for (int i=0; i<roots.Length; i++)
				{
					if (roots[i].name.Equals(name))
					{
						return roots[i];
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Searches depth-first: each child is compared, then its whole subtree is searched before
		/// the next sibling. A deep match under an earlier child therefore beats a direct child
		/// further on. The root itself is never compared.
		/// </summary>
		public static GameObject FindObject(GameObject root, string name)
		{
			GameObject go, res;
			if (root != null)
			{
				int count = root.transform.childCount;
				for (int i=0; i<count ; i++)
				{
					go = root.transform.GetChild(i).gameObject;
					// find in children
					if (go.name.Equals(name))
					{
						return go.gameObject;
					}
					// find in child of children
					res = FindObject(go, name);
					if (res != null)
						return res;
				}
			}
			return null;
		}

		/// <summary>
		/// Checks direct children only and returns the first exact name match, or null.
		/// </summary>
		public static GameObject FindChildObject(GameObject root, string name)
		{
			if (root != null)
			{
				GameObject go;
				int count = root.transform.childCount;
				for (int i=0; i<count; i++)
				{
					go = root.transform.GetChild(i).gameObject;
					// find in children
					if (go.name.Equals(name))
					{
						return go;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Uses activeSelf, so a child whose own flag is on is included even if an ancestor is
		/// inactive. A null root gives an empty array.
		/// </summary>
		public static GameObject[] FindActiveChildObjects(GameObject root)
		{
			List<GameObject> lst = new List<GameObject>();

			if (root != null)
			{
				foreach(Transform i in root.transform)
				{
					if (i.gameObject.activeSelf)
					{
						lst.Add(i.gameObject);
					}
				}
			}

			return lst.ToArray();
		}

		#region File Utilities
		/// <summary>
		/// Returns null for a missing file. Otherwise BitConverter formats the digest as
		/// dash-separated uppercase pairs, such as 0A-1B.
		/// </summary>
		public static string HashMD5(string filePath)
		{
			if (File.Exists(filePath) == false) {
				return null;
			}

			using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
			{
				using (FileStream fs = File.OpenRead(filePath))
					return BitConverter.ToString(md5.ComputeHash(fs));
			}
		}

		public static string HashMD5Hex(string filePath)
		{
			if (File.Exists(filePath) == false) {
				return null;
			}

			using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
			{
				using (FileStream fs = File.OpenRead(filePath))
				{
					StringBuilder sb = new StringBuilder();
					byte[] hash = md5.ComputeHash(fs);
					for (int i=0; i<hash.Length; i++)
					{
						// A value such as 0x0A formats as a single "A", so a leading zero is added
						// to keep two characters per byte, 32 in all for MD5.
						string hex = hash[i].ToString("X");
						if (hex.Length == 1)
							sb.Append("0");
						sb.Append(hex);
					}
					return sb.ToString();
				}
			}
		}

		/// <summary>
		/// Same format as HashMD5, but with a SHA-1 digest, which gives 20 dash-separated pairs.
		/// </summary>
		public static string HashSHA1(string filePath)
		{
			if (File.Exists(filePath) == false) {
				return null;
			}

			using (SHA1Managed sha1 = new SHA1Managed())
			{
				using (FileStream fs = File.OpenRead(filePath))
					return BitConverter.ToString(sha1.ComputeHash(fs));
			}
		}

		public static string HashSHA1Hex(string filePath)
		{
			if (File.Exists(filePath) == false) {
				return null;
			}

			using (SHA1Managed sha1 = new SHA1Managed())
			{
				using (FileStream fs = File.OpenRead(filePath))
				{
					StringBuilder sb = new StringBuilder();
					byte[] hash = sha1.ComputeHash(fs);
					for (int i=0; i<hash.Length; i++)
					{
						// Padded the same way as HashMD5Hex, which gives 40 hex characters for
						// SHA-1.
						string hex = hash[i].ToString("X");
						if (hex.Length == 1)
							sb.Append("0");
						sb.Append(hex);
					}
					return sb.ToString();
				}
			}
		}
		#endregion

		#region Macro with Localization
		public static void TestMacro()
		{
			Dictionary<string, object> macro = new Dictionary<string, object>();
			// There is no entry for age, so ReplaceTextMacros turns {age} into [age_missing].
			macro["name"] = "Alex";
			macro["birth_year"] = "1991";
			macro["localization_years_old"] = "[loc]LOCALIZATION_KEY_YEARS_OLD";

			string input = "My name is {name}. I was born in {birth_year}. Now I'm {age} <color=#999900FF>{localization_years_old}.</color>";
			string temp = MyUtilities.ReplaceTextMacros(input, macro);
			string res = MyLocalizationManager.LocalizeKeys(temp, "[loc]");
		}

		private static StringBuilder mStringBuilderInput = new StringBuilder();
		private static StringBuilder mStringBuilderMacroKey = new StringBuilder();

	    /// <summary>
	    /// Finds a begin character, collects the key up to the end character, then replaces every
	    /// occurrence of that placeholder in the buffer; unknown keys become [key_missing]. For "Hi
	    /// {name}!" with name set to Alex, the key is complete at the closing brace. The swap
	    /// happens on the next character and gives "Hi Alex!".
	    /// </summary>
	    public static string ReplaceTextMacros(string input, Dictionary<string, object> macro, char charBeginMacro = '{', char charEndMacro = '}')
	    {
		    mStringBuilderInput.Length = 0;
		    mStringBuilderMacroKey.Length = 0;

		    mStringBuilderInput.Append(input);

		    int state = 0; // 0-parsing name, 1-searching end of macro, 2-macro, 3-done
		    for(int i=0; i<mStringBuilderInput.Length; i++)
		    {
			    if (state == 0)
			    {
				    if (mStringBuilderInput[i] == charBeginMacro)
				    {
					    state = 1;
				    }
			    }
			    else if (state == 1)
			    {
				    if (mStringBuilderInput[i] == charEndMacro)
				    {
					    state = 2;
				    }
				    else
				    {
					    mStringBuilderMacroKey.Append(mStringBuilderInput[i]);
				    }
			    }
			    else if (state == 2)
			    {
				    string key = mStringBuilderMacroKey.ToString();
				    if (macro.ContainsKey(key))
				    {
					    mStringBuilderInput.Replace(charBeginMacro + key + charEndMacro, macro[key].ToString());
				    }
				    else
				    {
					    mStringBuilderInput.Replace(charBeginMacro + key + charEndMacro, "[" + key + "_missing]");
				    }

				    // reset
				    mStringBuilderMacroKey.Length = 0;
				    // Rescans from the beginning because a replacement changes the buffer's length
				    // and character positions.
				    i = 0;
				    state = 0;
			    }
		    }

		    // A placeholder that ends on the last character never reaches state 2 inside the loop,
		    // so it is replaced here; "Hi {name}" ends with name still buffered. An unclosed
		    // "{name" also arrives here, but it contains no "{name}" text to replace.
		    if (mStringBuilderMacroKey.Length != 0)
		    {
			    string key = mStringBuilderMacroKey.ToString();
			    if (macro.ContainsKey(key))
			    {
				    mStringBuilderInput.Replace(charBeginMacro + key + charEndMacro, macro[key].ToString());
			    }
			    else
			    {
				    mStringBuilderInput.Replace(charBeginMacro + key + charEndMacro, "[" + key + "_missing]");
			    }
		    }
		    return mStringBuilderInput.ToString();
	    }
	    #endregion

		#region String Utilities
		/// <summary>
		/// Strips one pair of double quotes only when both the first and last characters are
		/// quotes. Strings shorter than two characters come back unchanged, and null throws.
		/// </summary>
		public static string RemoveQuotationMarks(string text)
		{
			if (text.Length >= 2)
			{
				if (text[0] == '\"' && text[text.Length-1] == '\"')
				{
					text = text.Substring(1, text.Length-2);
				}
			}
			return text;
		}

		public static string NormalizeWhitespaces(string text)
		{
			// Only runs of two or more whitespace characters become one space, so a lone tab or
			// newline is left as it is.
			return Regex.Replace(text, @"\s{2,}", " ");
		}		
		
		/// <summary>
		/// Every segment must parse as a byte. An empty segment, as in "1,,2" or empty content,
		/// throws FormatException, and a value outside 0 to 255 throws OverflowException. The other
		/// array parsers below follow the same rules for their own types.
		/// </summary>
		public static byte[] ConvertStringToArrayByte(string content, char splitChar)
		{
			string[] strArr = content.Split(splitChar);
			byte[] array = new byte[strArr.Length];
			
			for (int i=0; i<array.Length; i++)
			{
				array[i] = byte.Parse(strArr[i]);
			}
			
			return array;
		}
		
		public static sbyte[] ConvertStringToArraySByte(string content, char splitChar)
		{
			string[] strArr = content.Split(splitChar);
			sbyte[] array = new sbyte[strArr.Length];
			
			for (int i=0; i<array.Length; i++)
			{
				array[i] = sbyte.Parse(strArr[i]);
			}
			
			return array;
		}
		
		public static short[] ConvertStringToArrayShort(string content, char splitChar)
		{
			string[] strArr = content.Split(splitChar);
			short[] array = new short[strArr.Length];
			
			for (int i=0; i<array.Length; i++)
			{
				array[i] = short.Parse(strArr[i]);
			}
			
			return array;
		}
		
		public static ushort[] ConvertStringToArrayUShort(string content, char splitChar)
		{
			string[] strArr = content.Split(splitChar);
			ushort[] array = new ushort[strArr.Length];
			
			for (int i=0; i<array.Length; i++)
			{
				array[i] = ushort.Parse(strArr[i]);
			}
			
			return array;
		}
		
		public static int[] ConvertStringToArrayInt(string content, char splitChar)
		{
			string[] strArr = content.Split(splitChar);
			int[] array = new int[strArr.Length];
			
			for (int i=0; i<array.Length; i++)
			{
				array[i] = int.Parse(strArr[i]);
			}
			
			return array;
		}
		
		public static uint[] ConvertStringToArrayUInt(string content, char splitChar)
		{
			string[] strArr = content.Split(splitChar);
			uint[] array = new uint[strArr.Length];
			
			for (int i=0; i<array.Length; i++)
			{
				array[i] = uint.Parse(strArr[i]);
			}
			
			return array;
		}
		
		/// <summary>
		/// float.Parse uses the current culture, so the decimal separator it expects depends on the
		/// device's regional settings.
		/// </summary>
		public static float[] ConvertStringToArrayFloat(string content, char splitChar)
		{
			string[] strArr = content.Split(splitChar);
			float[] array = new float[strArr.Length];
			
			for (int i=0; i<array.Length; i++)
			{
				array[i] = float.Parse(strArr[i]);
			}
			
			return array;
		}
		
		public static double[] ConvertStringToArrayDouble(string content, char splitChar)
		{
			string[] strArr = content.Split(splitChar);
			double[] array = new double[strArr.Length];
			
			for (int i=0; i<array.Length; i++)
			{
				array[i] = double.Parse(strArr[i]);
			}
			
			return array;
		}
		
		/// <summary>
		/// Needs at least two segments, and any beyond the second are ignored; "1.5,2" split on a
		/// comma gives (1.5, 2).
		/// </summary>
		public static Vector2 ConvertStringToVector2(string content, char splitChar)
		{
			string[] strArr = content.Split(splitChar);
			Vector2 ret = Vector2.zero;
			ret.x = float.Parse(strArr[0]);
			ret.y = float.Parse(strArr[1]);
			return ret;
		}
		
		
		/// <summary>
		/// splitChar separates vectors and splitChar2 separates components, so "1,2;3,4" with ';'
		/// and ',' gives (1,2) and (3,4).
		/// </summary>
		public static Vector2[] ConvertStringToArrayVector2(string content, char splitChar, char splitChar2)
		{
			string[] vectorArr = content.Split(splitChar);
			Vector2[] res = new Vector2[vectorArr.Length];
			
			for(int i=0; i<res.Length; i++)
			{
				string[] vectorStr = vectorArr[i].Split(splitChar2);
				Vector2 vector = Vector2.zero;
				vector.x = float.Parse(vectorStr[0]);
				vector.y = float.Parse(vectorStr[1]);
				
				res[i] = vector;
			}
			
			return res;
		}
		
		/// <summary>
		/// Needs at least three segments; any extras are ignored.
		/// </summary>
		public static Vector3 ConvertStringToVector3(string content, char splitChar)
		{
			string[] strArr = content.Split(splitChar);
			Vector3 ret = Vector3.zero;
			ret.x = float.Parse(strArr[0]);
			ret.y = float.Parse(strArr[1]);
			ret.z = float.Parse(strArr[2]);
			return ret;
		}
		
		public static Vector3[] ConvertStringToArrayVector3(string content, char splitChar, char splitChar2)
		{
			string[] vectorArr = content.Split(splitChar);
			Vector3[] res = new Vector3[vectorArr.Length];
			
			for(int i=0; i<res.Length; i++)
			{
				string[] vectorStr = vectorArr[i].Split(splitChar2);
				Vector3 vector = Vector3.zero;
				vector.x = float.Parse(vectorStr[0]);
				vector.y = float.Parse(vectorStr[1]);
				vector.z = float.Parse(vectorStr[2]);
				
				res[i] = vector;
			}
			
			return res;
		}
		
		/// <summary>
		/// Writes with StreamWriter's default UTF-8 encoding. The writer is flushed, not disposed,
		/// because disposing it would close the returned stream. The position is reset so readers
		/// start at byte 0, and the caller owns the stream.
		/// </summary>
		public static Stream ConvertStringToStream(string content)
		{
			MemoryStream stream = new MemoryStream();
			StreamWriter writer = new StreamWriter(stream);
			writer.Write(content);
			writer.Flush();
			stream.Position = 0;
			
			return stream;
		}
		
		static private StringBuilder mStringBuilderConvert = new StringBuilder();
		/// <summary>
		/// Joins without a trailing separator: {1, 2, 3} with ',' gives "1,2,3", and an empty array
		/// gives an empty string. The builder is shared with ConvertArrayFloatToString.
		/// </summary>
		public static string ConvertArrayIntToString(int[] content, char mergeChar)
		{
			if (mStringBuilderConvert == null)
			
				mStringBuilderConvert = new StringBuilder();
			
			mStringBuilderConvert.Length = 0;
			
			for(int i=0; i<content.Length; i++)
			{
				if (i > 0)
				{
					mStringBuilderConvert.Append(mergeChar);
				}
				
				mStringBuilderConvert.Append(content[i]);
			}
			
			return mStringBuilderConvert.ToString();
		}
		
		public static string ConvertArrayFloatToString(float[] content, char mergeChar)
		{
			if (mStringBuilderConvert == null)
			
				mStringBuilderConvert = new StringBuilder();
			
			mStringBuilderConvert.Length = 0;
			
			for(int i=0; i<content.Length; i++)
			{
				if (i > 0)
				{
					mStringBuilderConvert.Append(mergeChar);
				}
				
				// Floats are appended using the current culture's formatting.
				mStringBuilderConvert.Append(content[i]);
			}
			
			return mStringBuilderConvert.ToString();
		}
		
		/// <summary>
		/// A null element throws when ToString is called on it.
		/// </summary>
		public static string[] ConvertListObjectToArrayString(List<object> list)
		{
			string[] result = new string[list.Count];
			
			for (int i=0; i<result.Length; i++)
			{
				result[i] = list[i].ToString();
			}
			
			return result;
		}
		#endregion

		#region Multithread Utilities

		public static void Swap(ref int a, ref int b)
		{
			int t = a;
			a = b;
			b = t;
		}

		/// <summary>
		/// Runs doJob and then callback on a new thread, so callback does not run on Unity's main
		/// thread. If doJob throws, callback is skipped.
		/// </summary>
		public static void StartThread(Action doJob, Action callback)
		{
			ThreadStart job = new ThreadStart( delegate {
				doJob();
				if (callback != null)
					callback();
			});

			Thread workerThread = new Thread(job);
			workerThread.Start();
		}
		#endregion
	}
}
