/*
 * Converts server dates and Unix timestamps into short relative labels, shrinks photos into
 * isolated storage before upload, saves and loads JSON files, and builds the HTTP user agent. Both
 * date converters end in GetRelativeShowDay, which measures against DateTime.Now. SaveJson and
 * LoadJson take the shared syncIsolate lock, while ReduceQuality writes its file without it.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Threading;
using System.Windows.Media.Imaging;
using Languages;
using Microsoft.Phone.Info;
using Newtonsoft.Json;
using Utils;

namespace TalbeVo
{
	public class WeiboTool : BaseTool
	{
		/// <summary>
		/// Held by SaveJson and LoadJson around storage access so a load does not overlap a save;
		/// it is public so other code can share it.
		/// </summary>
		public static object syncIsolate = new object();

		private static string _userAgent;

		/// <summary>
		/// Returns an empty string for null or empty input, and the input unchanged when neither
		/// parse succeeds.
		/// </summary>
		public static string ConvertToRelativeDate(string value)
		{
			if (value == null || string.IsNullOrEmpty(value.ToString()))
			{
				return "";
			}
			DateTime localDate;
			try
			{
				// The current culture is tried first; on failure the invariant exact format
				// expects day and month names, a numeric offset and the year last, and on mismatch
				// it throws into the catch below.
				if (!DateTime.TryParse(value.ToString(), out localDate))
				{
					CultureInfo provider = CultureInfo.InvariantCulture;
					localDate = 
						DateTime.ParseExact(value.ToString(), "ddd MMM dd HH':'mm':'ss zzzz yyyy", provider);
				}
				return GetRelativeShowDay(localDate);
			}
			catch (Exception ex)
			{
				Logger.Warn("Exception in conver.message" + ex.Message);
				return value.ToString();
			}
		}

		public static string ConvertTimeStampToRelativeDate(string value)
		{
			DateTime dt = ConvertIntDateTime(Convert.ToDouble(value.ToString()));
			// dt carries no offset, so it is compared with UtcNow, and a future timestamp yields
			// the one-second label; the next step shifts it by the local offset, e.g. adding 8
			// hours at UTC+8.
			if ((DateTime.UtcNow - dt).TotalSeconds < 0)
			{
				return "1" + TalnenexLanguages.Second + TalnenexLanguages.Ago;
			}
			TimeSpan ts = DateTime.Now - DateTime.UtcNow;
			DateTime localDate = dt.Add(ts);
			if (localDate.Day < 0 || localDate.Hour < 0 || localDate.Minute < 0 || localDate.Second < 0)
			{
				return dt.ToShortDateString();
			}
			return GetRelativeShowDay(localDate);
		}

		/// <summary>
		/// Returns the first label that fits, testing in turn for the future, another year, over 7
		/// whole days, another calendar day, whole hours, minutes, then seconds.
		/// </summary>
		private static string GetRelativeShowDay(DateTime localDate)
		{
			TimeSpan ts = DateTime.Now - localDate;
			string date = "";
			string min;
			switch (localDate.Month)
			{
				case 1:
					date = "Jan";
					break;
				case 2:
					date = "Feb";
					break;
				case 3:
					date = "Mar";
					break;
				case 4:
					date = "Apr";
					break;
				case 5:
					date = "May";
					break;
				case 6:
					date = "Jun";
					break;
				case 7:
					date = "Jul";
					break;
				case 8:
					date = "Aug";
					break;
				case 9:
					date = "Sep";
					break;
				case 10:
					date = "Oct";
					break;
				case 11:
					date = "Nov";
					break;
				case 12:
					date = "Dec";
					break;
			}
			date += " " + localDate.Day.ToString();
			// Minutes are padded (5 becomes 05) but hours are not, giving 9:05.
			min = localDate.Minute >= 10 ? 
			localDate.Minute.ToString() : string.Format("0{0}", localDate.Minute.ToString());
			if (ts.TotalMilliseconds < 0)
			{
				return "1 " + TalnenexLanguages.Second + TalnenexLanguages.Ago;
			}
			if (localDate.Year != DateTime.Now.Year)
			{
				System.Globalization.CultureInfo cur = Thread.CurrentThread.CurrentUICulture;
				if (cur != null)
				{
					// Only the exact names zh-CN and zh-TW get the year-month-day word format;
					// zh-HK and all others get the English month text.
					if (cur.ToString() == "zh-CN" || cur.ToString() == "zh-TW")
					{
						return localDate.Year + 
						TalnenexLanguages.Year + localDate.Month + 
						TalnenexLanguages.Month + localDate.Day + TalnenexLanguages.Day;
					}
				}
				return date + " " + localDate.Year;
			}
			// ts.Days counts whole days, so 7 days 5 hours gives 7 and falls to the next branch,
			// which still shows the time; 8 or more days drop it.
			if (ts.Days > 7 || ts.Days < 0)
			{
				System.Globalization.CultureInfo cur = Thread.CurrentThread.CurrentUICulture;
				if (cur != null)
				{
					if (cur.ToString() == "zh-CN" || cur.ToString() == "zh-TW")
					{
						return localDate.Month + TalnenexLanguages.Month + 
						localDate.Day + TalnenexLanguages.Day;
					}
				}
				return date;
			}
			// A different Day number catches yesterday even under 24 hours, e.g. 23:50 seen at
			// 00:10.
			if (ts.Days != 0 || localDate.Day != DateTime.Now.Day)
			{
				System.Globalization.CultureInfo cur = Thread.CurrentThread.CurrentUICulture;
				if (cur != null)
				{
					if (cur.ToString() == "zh-CN" || cur.ToString() == "zh-TW")
					{
						return localDate.Month + 
						TalnenexLanguages.Month + localDate.Day + TalnenexLanguages.Day + " " + localDate.Hour + ":" + min;
					}
				}
				return date + " " + localDate.Hour + ":" + min;
			}
			// Same calendar day: 3 hours 20 minutes ago gives ts.Hours of 3 and the Today label.
			if (ts.Hours != 0)
			{
				return TalnenexLanguages.Today + " " + localDate.Hour + ":" + min;
			}
			if (ts.Minutes != 0)
			{
				return ts.Minutes + 
				" " + (ts.Minutes > 1 ? TalnenexLanguages.Minutes : TalnenexLanguages.Minute) + TalnenexLanguages.Ago;
			}
			if (ts.Seconds != 0)
			{
				return ts.Seconds + 
				" " + 
				(ts.Seconds > 1 ? TalnenexLanguages.Seconds : TalnenexLanguages.Second) + TalnenexLanguages.Ago;
			}
			return "1 " + TalnenexLanguages.Second + TalnenexLanguages.Ago;
		}

		/// <summary>
		/// Applies no time zone shift; 86400 gives midnight one day after the epoch.
		/// </summary>
		public static DateTime ConvertIntDateTime(double seconds)
		{
			DateTime startTime = new DateTime(1970, 1, 1);
			return startTime.AddSeconds(seconds);
		}

		/// <summary>
		/// Convert Stream to Bitmap:
		///     Stream stream = new MemoryStream(); 
		///     WriteableBitmap wb = new WriteableBitmap(0, 0);
		///     wb.SetSource(stream);
		/// </summary>
		/// <param name="_stream"></param>
		/// <param name="Path">Orginal File Full Name</param>
		/// <param name="newPath">如果失败,文件可能还在原来位置，但存在同名文件</param>
		/// <returns>
		///     true,压缩成功(表示以后递交服务器时递交newPath);
		///     false,压缩失败(可能没压缩成功,也可能原文件已经足够小)
		///     两种情况下，外面都发送原始文件路径到网络
		/// </returns>
		public static bool ReduceQuality(Stream _stream, string Path, out string newPath)
		{
			string sendFile = "";
			int quality = 80;
			NetDefine.ImageQuality q = DataMgr.Instance.imageQuality;
			// Maps the setting to a JPEG quality: HIGH 100, MID 60, LOW or any other value 30.
			switch (q)
			{
				case NetDefine.ImageQuality.HIGH:
					quality = 100;
					break;
				case NetDefine.ImageQuality.MID:
					quality = 60;
					break;
				case NetDefine.ImageQuality.LOW:
					quality = 30;
					break;
				default:
					quality = 30;
					break;
			}
			try
			{
				Logger.Info(string.Format("Quarty:{0}",quality));
				// Decodes from the first byte; every exit below rewinds the stream again so the
				// caller can reread it.
				_stream.Position = 0;
				WriteableBitmap wb = new WriteableBitmap(0, 0);
				wb.SetSource(_stream);
				string File = System.IO.Path.GetFileName(Path);
				// The output is tempPost_ plus the source file name in the app data directory,
				// replacing any earlier copy.
				sendFile = DataMgr.Instance.GetAppDataDir() + "tempPost_" + File;
				Logger.Info(string.Format("sourcePic={0}, desPic={1}",Path, sendFile));
				using (IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication())
				{
					if (iso.FileExists(sendFile))
					{
						iso.DeleteFile(sendFile);
					}
					IsolatedStorageFileStream fs = iso.CreateFile(sendFile);
					int width = wb.PixelWidth;//图片源宽度
					int height = wb.PixelHeight;//图片源高度
					Logger.Info(string.Format("Image width={0}, height={1}.",width, height));
					// Quality 100, or a bitmap reporting zero width or height, copies the original
					// bytes instead of re-encoding.
					if (width == 0 || height == 0 || quality == 100)
					{
						Logger.Warn("Move orgPic to our storage directly.");
						bool moreToRead = true;
						_stream.Position = 0;
						while (moreToRead)
						{
							// Stops after the first read shorter than 1024 bytes, including a
							// final read of 0.
							byte[] _buffer = new byte[1024];
							int retval = _stream.Read(_buffer, 0, 1024);
							//将n字节从源文件stream流写入目标文件file流
							fs.Write(_buffer, 0, retval);
							//读完所有流后跳出循环
							if (retval < 1024)
							{
								moreToRead = false;
							}
						}
					}
					else
					{
						Logger.Info("Need to Reduce.");
						// Re-encodes at full size; while the file is at least 4194304 bytes (4
						// MiB) and quality is above 10, quality drops by 10 and the file is
						// rewritten, so from 60 it tries 50, 40, 30, 20, 10.
						wb.SaveJpeg(fs, width, height, 0, quality);
						//压缩后图片大于4M，那就再压缩
						while (fs.Length >= 4194304L && quality > 10)
						{
							Logger.Info(string.Format("Auto Reduce,quarty:{0}",quality));
							quality = quality - 10;
							fs.Close();
							iso.DeleteFile(sendFile);
							fs = iso.CreateFile(sendFile);
							wb.SaveJpeg(fs, width, height, 0, quality);
						}
					}
					//Try 压缩次数达到10次，如果图片大小还是大于限定大小就不压缩了，返回错误信息
					//因为这也意味着就算不压缩，该文件不超限制一样无法发送，减少等待时间，直接通知错误
					//否则，因压缩次数达到上限而退出，文件上传到微博失败，网络通信浪费
					if (fs.Length >= 4194304L)
					{
						// Still 4 MiB or more, including a copied original that large, so false is
						// returned with no path.
						newPath = "";
						_stream.Position = 0;
						Logger.Warn("ReduceQuality failed,beacause image is too big.");
						fs.Close();
						return false;
					}
					fs.Close();
				}
			}
			catch (Exception ex)
			{
				Logger.Fatal("ReduceQuality failed,exception:" + ex.Message);
				Logger.Fatal("InnerException:" + (ex.InnerException != null ? ex.InnerException.Message : ""));
				newPath = "";
				_stream.Position = 0;
				return false;
			}
			Logger.Info("ReduceQuality Sucess.");
			newPath = sendFile;
			_stream.Position = 0;
			return true;
		}

		/// <summary>
		/// Returns false for an empty path or any failure; FileMode.Create truncates an existing
		/// file so old content does not remain.
		/// </summary>
		public static bool SaveJson(object data, string filePath)
		{
			if (string.IsNullOrEmpty(filePath))
			{
				return false;
			}
			bool saved = false;
			try
			{
				lock (syncIsolate)
				{
					string json = JsonConvert.SerializeObject(data, Formatting.Indented);
					using (IsolatedStorageFile isolatedStorageFile = IsolatedStorageFile.GetUserStoreForApplication())
					{
						using (IsolatedStorageFileStream isolatedStorageFileStream = new IsolatedStorageFileStream(filePath, FileMode.Create, isolatedStorageFile))
						{
							using (StreamWriter streamWriter = new StreamWriter(isolatedStorageFileStream))
							{
								streamWriter.Write(json);
								saved = true;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.Warn("Exception in SaveJson,message:" + ex.Message + filePath);
				// saved is set before the writer and streams are disposed, so a failure while
				// flushing on dispose ends here and clears it.
				saved = false;
			}
			return saved;
		}

		/// <summary>
		/// Returns default(T) when the file is absent; unlike SaveJson, read or deserialization
		/// errors are logged and rethrown.
		/// </summary>
		public static T LoadJson<T>(string filePath)
		{
			try
			{
				lock (syncIsolate)
				{
					using (IsolatedStorageFile isolatedStorageFile = IsolatedStorageFile.GetUserStoreForApplication())
					{

						if (isolatedStorageFile.FileExists(filePath))
						{
							using (IsolatedStorageFileStream isolatedStorageFileStream = 
								isolatedStorageFile.OpenFile(filePath, FileMode.Open))
							{
								if (0L <= isolatedStorageFileStream.Length && isolatedStorageFileStream.CanRead)
								{
									using (StreamReader streamReader = new StreamReader(isolatedStorageFileStream))
									{
										string text = streamReader.ReadToEnd();
										return JsonConvert.DeserializeObject<T>(text);
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.Fatal("Deserialize failed,exception:" + ex.Message);
				throw ex;
			}
			return default(T);
		}
		/// <summary>
		/// Built once from the device name and then cached; concurrent first reads may each build
		/// it, but they produce the same string.
		/// </summary>
		public static string UserAgent
		{
			get
			{
				if (string.IsNullOrEmpty(_userAgent))
				{
					_userAgent = String.Format("Mozilla/4.0 (compatible; MSIE 7.0; Windows Phone OS 7.0; Trident/3.1; IEMobile/7.0; Microsoft; {0})", DeviceStatus.DeviceName);
				}
				return _userAgent;
			}
		}

		/// <summary>
		/// Uses the same exact format as the fallback in ConvertToRelativeDate, without TryParse
		/// first, so input in any other format throws FormatException.
		/// </summary>
		public static DateTime ConvertStringToDateTime(string utcDate)
		{

			CultureInfo provider = CultureInfo.InvariantCulture;
			DateTime date = DateTime.ParseExact(utcDate, "ddd MMM dd HH':'mm':'ss zzzz yyyy", provider);
			return date;
		}

		/// <summary>
		/// Inverse of ConvertIntDateTime, ignoring the date's Kind; the seconds may carry a
		/// fraction, e.g. one day and half a second gives 86400.5.
		/// </summary>
		public static string ConverDateTimeToString(DateTime date)
		{
			DateTime dt = new DateTime(1970, 1, 1);
			return (date-dt).TotalSeconds.ToString();
		}
	}
}
