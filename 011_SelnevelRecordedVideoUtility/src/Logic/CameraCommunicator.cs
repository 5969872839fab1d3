using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Threading;
using Selnevel.RecordedVideoUtility.Logic;
using Selnevel.RecordedVideoUtility.UI;
using Selnevel.RecordedVideoUtility.Logic.Network;
using Selnevel.RecordedVideoUtility.Data;
using Selnevel.Common.NetWork;

namespace Selnevel.RecordedVideoUtility.Logic
{
	/// <summary>
	/// Control of HTTP communication with the camera
	/// </summary>
	class CameraCommunicator
	{
		// Camera connection timeout
		// Connection number of attempts is 5 seconds, 5 minutes duration connection and determination of whether the timeout
		public const int CONNECT_TIMEOUT = 300 * 1000;

		//// Camera communication result
		public enum CameraCommunicationResult
		{
			Success = 0,			      //  Communication was successful
			ConnectingFailed = 1,			//Connection failed
			FileTypeChange = 2,			//When air files with external file at the time of communication, you can not obtain the file
		}

		#region Network API
		/// <summary>
		/// Operated by the access to the camera API
		/// </summary>
		public WvHttpExmem Exmem { get; set; }

		/// <summary>
		/// External file acquired (thumbnail) access to the API
		/// </summary>
		private WvDataExFileData exFileData;

		/// <summary>
		/// External file Delete access to the API
		/// </summary>
		private WvDataExFileDelete exFileDelete;

		/// <summary>
		/// External file, the list acquisition of access to the API
		/// </summary>
		private WvDataExFileList exFileList;

		/// <summary>
		/// Camera information to face <br/>
		/// API for getting and setting such as the time difference
		/// </summary>
		private RecordAdmin Admin;

		/// <summary>
		/// Acquired status after requesting the camera
		/// </summary>
		public CameraCommunicationResult cameraCommunicationResult { get; set; }

		#endregion

		/// <summary>
		/// Editing software file type will be created and deleted
		/// </summary>
		private Dictionary<BaseMovieData.RecType, ExFileType> typeMapping = new Dictionary<BaseMovieData.RecType, ExFileType>
		{
			{ BaseMovieData.RecType.EVNT, ExFileType.E },
			{ BaseMovieData.RecType.MANL, ExFileType.M },
			{ BaseMovieData.RecType.OTHR, ExFileType.O },
			{ BaseMovieData.RecType.TIMR, ExFileType.T },
			{ BaseMovieData.RecType.UPLD, ExFileType.U }
		};

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="connectionData">通信のためのクラス情報</param>
		public CameraCommunicator(ConnectionData connectionData)
		{
			// All five API wrappers share the same ConnectionData, so they address the same camera
			// with the same settings.
			Exmem = new WvHttpExmem(connectionData);
			exFileData = new WvDataExFileData(connectionData);
			exFileDelete = new WvDataExFileDelete(connectionData);
			exFileList = new WvDataExFileList(connectionData);
			Admin = new RecordAdmin(connectionData);
		}

		/// <summary>
		/// Exclusive control of memory camera
		/// </summary>
		/// <returns>Processing results</returns>
		public int Lock()
		{
			int ret = 0;

			try
			{
				if (Exmem.Open() == false)
				{
					// 501 is returned without calling Lock, so a caller cannot tell it apart from
					// a status code returned by the camera's lock call; the memory is not opened
					// on this path.
					return 501; ;
				}

				// The value returned by Lock is cast to int and returned as it is; this method
				// does not interpret it.
				ret = (int)Exmem.Lock();
			}
			catch (Exception e)
			{
				throw e;
			}

			return ret;
		}

		/// <summary>
		/// Exclusive control of memory camera to release
		/// </summary>
		public void Unlock()
		{
			try
			{
				// Unlock runs before Close so the lock is released while the connection is still
				// open. Any exception from either call is swallowed, so a failed unlock is never
				// reported to the caller.
				Exmem.Unlock();
				Exmem.Close();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Get the camera, a list of external files
		/// </summary>
		/// <param name="type">File type</param>
		/// <returns>File list</returns>
		public List<string> GetExFileList(ExFileType type, DateTime startDate, DateTime endDate)
		{
			return exFileList.GetList(type, startDate, endDate);
		}

		/// <summary>
		/// Get an external file from the camera
		/// </summary>
		/// <param name="id">File name</param>
		/// <param name="dstFilePath">Destination file path</param>
		/// <returns>Has been completed successfully?</returns>
		public bool GetFileData(BaseMovieData.RecType type, string id, string dstFilePath)
		{
			bool ret = false;

			try
			{
				if (type == BaseMovieData.RecType.STRM)
				{
					// Stream recordings are read through the memory API, so
					// cameraCommunicationResult is not updated on this path.
					ret = Exmem.GetFile(id, dstFilePath);
				}
				else
				{
					ret = exFileData.GetFile(id, dstFilePath);

					if(ret == false)
					{
						// The failure reason is copied from the file API only when the call fails;
						// on success the previous value stays.
						cameraCommunicationResult = exFileData.cameraCommunicationResult;
					}
				}
			}
			catch (Exception e)
			{
				throw e;
			}

			return ret;
		}

		/// <summary>
		/// Get an external file from the camera
		/// </summary>
		/// <param name="codecType">CodecType</param>
		/// <param name="id">File id</param>
		/// <param name="imageData">Image data</param>
		/// <returns>Whether or not successful</returns>
		public bool GetFileData(BaseMovieData.RecType type, BaseMovieData.CodecType codecType, string id, ref byte[] imageData)
		{
			bool result = false;

			// While waiting for a response set the result to an error.
			cameraCommunicationResult = CameraCommunicationResult.ConnectingFailed;

			try
			{
				if (type == BaseMovieData.RecType.STRM)
				{
					result = Exmem.GetFile(id, ref imageData);
				}
				else
				{
					result = exFileData.GetFile(codecType, id, ref imageData);
					if(!result)
					{
						cameraCommunicationResult = exFileData.cameraCommunicationResult;
					}
				}

				// An empty or missing buffer counts as failure even when the API call reported
				// success.
				if (imageData == null || imageData.Length == 0)
				{
					return false;
				}
			}
			catch (Exception e)
			{
				throw e;
			}

			return result;
		}

		/// <summary>
		/// Get an external file from the camera
		/// </summary>
		/// <param name="type">Type</param>
		/// <param name="id">File id</param>
		/// <param name="dstFilePath">Destination file path</param>
		/// <param name="imageData">Image data</param>
		/// <returns>Whether or not successful</returns>
		public bool GetFileData(BaseMovieData.RecType type, string id, string dstFilePath, ref byte[] imageData)
		{
			bool result = false;

			// While waiting for a response set the result to an error.
			cameraCommunicationResult = CameraCommunicationResult.ConnectingFailed;
			try
			{
				if (type == BaseMovieData.RecType.STRM)
				{
					// On the stream path imageData is filled from the retrieved file.
					result = Exmem.GetFile(id, dstFilePath);
					if (result)
					{
						imageData = File.ReadAllBytes(dstFilePath);
					}
				}
				else
				{
					result = exFileData.GetFile(id, dstFilePath, ref imageData);
					if(!result)
					{
						cameraCommunicationResult = exFileData.cameraCommunicationResult;
					}
				}

				if (imageData == null || imageData.Length == 0)
				{
					return false;
				}
			}
			catch (Exception e)
			{
				throw e;
			}

			return result;
		}

		/// <summary>
		/// To delete files from the camera
		/// </summary>
		/// <param name="id">File id</param>
		/// <returns>Has been completed successfully?</returns>
		public bool DeleteMovie(BaseMovieData.RecType type, string id)
		{
			bool ret = false;

			// Stream recordings cannot be deleted one at a time, so this overload returns false
			// for them and makes no camera call.
			if (type != BaseMovieData.RecType.STRM)
			{
				List<string> idList = new List<string>();

				idList.Add(id);

				exFileDelete.Delete(idList);

				// Delete returns nothing here, so true only means the request was sent without an
				// exception.
				ret = true;
			}

			return ret;

		}

		/// <summary>
		/// Delete external files and stream files from the camera
		/// </summary>
		/// <param name="type">File type</param>
		/// <returns>Has been completed successfully?</returns>
		public bool DeleteMovie(BaseMovieData.RecType type, DateTime startDate, DateTime endDate)
		{
			bool ret = false;

			try
			{
				if (type == BaseMovieData.RecType.STRM)
				{
					ret = Exmem.DeleteImage(startDate, endDate);
				}
				else
				{
					// typeMapping has no entry for STRM or any type not listed, and the indexer
					// throws KeyNotFoundException for those; STRM is handled above.
					exFileDelete.Delete(typeMapping[type], startDate, endDate);
					ret = true;
				}
			}
			catch (Exception e)
			{
				throw e;
			}

			return ret;
		}

		/// <summary>
		/// GMT time difference (time to time obtained using the API of the camera)
		/// </summary>
		/// <returns>Time difference</returns>
		public double GetGMTOffset()
		{
			double ret = 0.0;

			try
			{
				// A missing or unparsable offset, or any exception, leaves the result at 0.0,
				// which cannot be told apart from a real zero offset. Double.Parse uses the
				// current culture.
				ret = Double.Parse(Admin.GetGMTOffset());
			}
			catch (Exception)
			{
			}

			return ret;
		}

		/// <summary>
		/// Acquisition of movies SD card status of storage devices via cameras
		/// </summary>
		/// <returns>SD card installation and action status of the success and failure together</returns>
		public SDCardMessageBox.MessageCode CheckSdStatus()
		{
			// None is returned only when the card is mounted, not being reconstructed, and its
			// management information is normal.
			SDCardMessageBox.MessageCode result = SDCardMessageBox.MessageCode.None;

			try
			{
				//Get information by GET executable / card
				RiUtilityGlobal.Instance.CardStatus.GetResponse();
			}
			catch (Exception e)
			{
				throw e;
			}

			// Check to see if the card is not inserted
			if (RiUtilityGlobal.Instance.CardStatus.MountStatus != HttpCardCtrl.SdMountStatus.Mounted)
			{
				return SDCardMessageBox.MessageCode.Warning_NoSd; //No card
			}
			//Check for work is in the middle of materialized status camera
			else if (RiUtilityGlobal.Instance.CardStatus.ActionStatus == HttpCardCtrl.SdActionStatus.Reconstructing)
			{
				return SDCardMessageBox.MessageCode.Warning_CameraAction; //working
			}
			//Check whether normal management information
			else if (!RiUtilityGlobal.Instance.CardStatus.IsManagedInfoNormal)
			{
				return SDCardMessageBox.MessageCode.Warning_SdManagedInfoUnusual; //Abnormal management information
			}

			//SD card mounted and return to the action status not running
			return result; //None
		}
	}
}
