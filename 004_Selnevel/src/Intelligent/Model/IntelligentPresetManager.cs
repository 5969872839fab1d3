/*
 * Keeps a list of camera presets plus a separate home preset, recomputes which are valid, and
 * classifies a requested preset number into a mismatch result. CreateList fills the list with
 * placeholders numbered from 1. CheckOutOfRage then sets IsValid on every entry and on
 * HomePosition from the visible area and the limits passed in. CheckMismatch and the counting and
 * lookup methods read those flags. Most public members take lockObject; the protected counter is
 * the unlocked body reused inside a held lock.
 */
using System;
using System.Collections.Generic;

using Selnevel.Common.Tools;

namespace Selnevel.Intelligent.Model
{
	public class IntelligentPresetManager
	{
		public const int RecordCount = 64;
		public const int MinPresetNo = -1;
		/// <summary>
		/// Accepted preset numbers run from -1 (home) to 64, with 0 meaning the non-fixed case in
		/// CheckMismatch.
		/// </summary>
		public const int MaxPresetNo = IntelligentPresetManager.RecordCount;

		private object lockObject;
		
		private List<IntelligentPresetInfo> presetList;

		public int RegisterdPresetCount { get; set; }
		public int CurrentIndex { get; set; }
		public IntelligentPresetInfo HomePosition { get; set; }

		public VisibleAreaInfo VisibleArea { get; set; }

		public IntelligentPresetManager()
		{
			this.lockObject = new object();

			this.presetList = new List<IntelligentPresetInfo>();
		}

		/// <summary>
		/// A size of 0 or less leaves the list empty; new entries stay invalid until CheckOutOfRage
		/// runs.
		/// </summary>
		public void CreateList(int size)
		{
			//Domeの有効可能な最大プリセット数分のリストを作成
			this.presetList.Clear();

			for (var i = 0; size > i; i++)
			{
				var info = new IntelligentPresetInfo();
				info.PresetNumber = (i + 1);	// プリセット１から指定

				this.presetList.Add(info);
			}
		}

		public void Add(IntelligentPresetInfo intelligentPresetInfo)
		{
			lock (this.lockObject)
			{
				this.presetList.Add(intelligentPresetInfo);
			}
		}

		/// <summary>
		/// An index at or past the end is ignored; a negative index is not checked here.
		/// </summary>
		public void SetPreset(IntelligentPresetInfo intelligentPresetInfo, int index)
		{
			lock (this.lockObject)
			{
				if (this.presetList.Count <= index)
				{
					return;
				}

				this.presetList[index] = intelligentPresetInfo;
			}
		}

		public int GetListSize()
		{
			int size;

			lock (this.lockObject)
			{
				size = this.presetList.Count;
			}

			return size;
		}

		/// <summary>
		/// Home counts once when present and valid, so the result is at most the list size plus
		/// one.
		/// </summary>
		public int GetListCountOfValidAllPreset()
		{
			int count;

			lock (this.lockObject)
			{
				count = +0;

				// Homeプリセットあれば
				if ((null != this.HomePosition)
					&& (this.HomePosition.IsValid)
				)
				{
					count++;
				}

				// 0～64
				count += getListCountOfValidPreset();
			}

			return count;
		}

		public int GetListCountOfValidPreset()
		{
			int count;

			lock (this.lockObject)
			{
				count = getListCountOfValidPreset();
			}

			return count;
		}

		protected int getListCountOfValidPreset()
		{
			int count = 0;

			foreach (var info in this.presetList)
			{
				if (info.IsValid)
				{
					count++;
				}
			}

			return count;
		}

		/// <summary>
		/// The list is new, but it holds the manager's own preset objects.
		/// </summary>
		public List<IntelligentPresetInfo> GetListOfValidPreset()
		{
			List<IntelligentPresetInfo> list;
			lock (this.lockObject)
			{
				list = new List<IntelligentPresetInfo>();
				foreach (var info in this.presetList)
				{
					if (info.IsValid)
					{
						list.Add(info);
					}
				}
			}

			return list;
		}

		public IntelligentPresetInfo GetPreset(int index)
		{
			IntelligentPresetInfo intelligentPresetInfo;

			lock (this.lockObject)
			{
				intelligentPresetInfo = this.presetList[index];
			}

			return intelligentPresetInfo;
		}

		/// <summary>
		/// -1 yields HomePosition, which may be null; otherwise the first entry with that number
		/// wins, or null if none matches.
		/// </summary>
		public IntelligentPresetInfo GetByPresetNo(int presetNo)
		{
			IntelligentPresetInfo intelligentPresetInfo;

			lock (this.lockObject)
			{
				if (-1 == presetNo)	// Home招致
				{
					intelligentPresetInfo = this.HomePosition;
				}
				else
				{
					intelligentPresetInfo = null;
					foreach (var i in this.presetList)
					{
						if (presetNo == i.PresetNumber)
						{
							intelligentPresetInfo = i;
							break;
						}
					}
				}
			}

			return intelligentPresetInfo;
		}

		public void RemovePresetAll()
		{
			lock (this.lockObject)
			{
				this.presetList.Clear();
			}
		}

		[System.Obsolete("新しい引数付きCheckOutOfRageを使用して下さい。")]
		public void CheckOutOfRage()
		{
			lock (this.lockObject)
			{
				if (null != this.HomePosition)
				{
					this.HomePosition.IsValid = !checkOutOfRage(this.VisibleArea, this.HomePosition); 
				}

				foreach (var presetInfo in this.presetList)
				{
					presetInfo.IsValid = !checkOutOfRage(this.VisibleArea, presetInfo);
				}
			}
		}

		/// <summary>
		/// A preset stays valid only if it passes the visible-area test and each axis lies within
		/// its inclusive limit pair; the obsolete overload applies the area test alone.
		/// </summary>
		public void CheckOutOfRage(int panLimitMin, int panLimitMax, int tiltLimitMin, int tiltLimitMax
			, int zoomLimitMin, int zoomLimitMax
		)
		{
			lock (this.lockObject)
			{
				if (null != this.HomePosition)
				{
					this.HomePosition.IsValid = !checkOutOfRage(this.VisibleArea, this.HomePosition) 
						&& !checkLimit(panLimitMin, panLimitMax, tiltLimitMin, tiltLimitMax, zoomLimitMin, zoomLimitMax, this.HomePosition);
				}

				foreach (var presetInfo in this.presetList)
				{
					presetInfo.IsValid = !checkOutOfRage(this.VisibleArea, presetInfo) 
						&& !checkLimit(panLimitMin, panLimitMax, tiltLimitMin, tiltLimitMax, zoomLimitMin, zoomLimitMax, presetInfo);
				}
			}
		}

		/// <summary>
		/// For example, -2 or 65 throws, 0 takes the non-fixed check, and any other number takes
		/// the fixed check.
		/// </summary>
		public PresetMismatchCheckResult CheckMismatch(int presetNo)
		{
			if ((IntelligentPresetManager.MinPresetNo > presetNo)
				|| (IntelligentPresetManager.MaxPresetNo < presetNo)
			)
			{
				throw new ArgumentOutOfRangeException(string.Format("preset={0} is OutOfRange", presetNo.ToString()));
			}
			
			var ret = PresetMismatchCheckResult.OK;

			if (0 == presetNo)	// 非固定アングル
			{
				ret = checkMismatchNonFixed();
			}
			else				// 固定アングル
			{
				ret = checkMismatchFixed(presetNo);
			}

			return ret;
		}

		/// <summary>
		/// I_11A means neither home nor any entry is valid; I_11B means the requested preset is
		/// missing or invalid.
		/// </summary>
		protected PresetMismatchCheckResult checkMismatchFixed(int presetNo)
		{
			if (0 == GetListCountOfValidAllPreset())
			{
				return PresetMismatchCheckResult.I_11A;
			}

			var presetInfo = GetByPresetNo(presetNo);
			if ((null == presetInfo)
				|| (!presetInfo.IsValid)	// アウトオブレンジ
			)
			{
				return PresetMismatchCheckResult.I_11B;
			}

			return PresetMismatchCheckResult.OK;
		}

		/// <summary>
		/// One valid preset, home included, is enough; none gives I_12.
		/// </summary>
		protected PresetMismatchCheckResult checkMismatchNonFixed()
		{
			if (0 == GetListCountOfValidAllPreset())
			{
				return PresetMismatchCheckResult.I_12;
			}

			return PresetMismatchCheckResult.OK;
		}

		/// <summary>
		/// An axis still at int.MinValue is always out of range; the area edges apply only when an
		/// area exists with IsApply set.
		/// </summary>
		protected static bool checkOutOfRage(VisibleAreaInfo visibleAreaInfo, IntelligentPresetInfo presetInfo)
		{
			if ((presetInfo.Pan == int.MinValue)
				|| (presetInfo.Tilt == int.MinValue)
				|| (presetInfo.Zoom == int.MinValue)
			)
			{
				return true;
			}

			if ((null != visibleAreaInfo)
				&& visibleAreaInfo.IsApply
			)
			{
				return (checkOutOfRageOfLeft(visibleAreaInfo, presetInfo)
					|| checkOutOfRageOfRight(visibleAreaInfo, presetInfo)
					|| checkOutOfRageOfTop(visibleAreaInfo, presetInfo)
					|| checkOutOfRageOfBottom(visibleAreaInfo, presetInfo)
					|| checkOutOfRageOfTele(visibleAreaInfo, presetInfo)
					|| checkOutOfRageOfWide(visibleAreaInfo, presetInfo)
				);
			}
			return false;
		}

		/// <summary>
		/// Each edge check skips a bound of int.MinValue. Pan spans half the zoom rounded up on
		/// each side: Pan 100 with Zoom 41 spans 79..121, so Left 80 marks it out.
		/// </summary>
		protected static bool checkOutOfRageOfLeft(VisibleAreaInfo visibleAreaInfo, IntelligentPresetInfo presetInfo)
		{
			return ((int.MinValue != visibleAreaInfo.Left)
				&& (visibleAreaInfo.Left > (presetInfo.Pan - ((presetInfo.Zoom + 1) / 2))) 
			);
		}

		protected static bool checkOutOfRageOfRight(VisibleAreaInfo visibleAreaInfo, IntelligentPresetInfo presetInfo)
		{
			return ((int.MinValue != visibleAreaInfo.Right)
				&& (visibleAreaInfo.Right < (presetInfo.Pan + ((presetInfo.Zoom + 1) / 2)))
			);
		}

		/// <summary>
		/// The vertical half-extent is Zoom*9/32 rounded up: Zoom 64 gives (576+31)/32 = 18, so
		/// Tilt 10 reaches 28 and Top 20 marks it out.
		/// </summary>
		protected static bool checkOutOfRageOfTop(VisibleAreaInfo visibleAreaInfo, IntelligentPresetInfo presetInfo)
		{
			return ((int.MinValue != visibleAreaInfo.Top)
				&& (visibleAreaInfo.Top < (presetInfo.Tilt + (((presetInfo.Zoom * 9) + 31) / 32))) 
			);
		}
		private static bool checkOutOfRageOfBottom(VisibleAreaInfo visibleAreaInfo, IntelligentPresetInfo presetInfo)
		{
			return ((int.MinValue != visibleAreaInfo.Bottom)
				&& (visibleAreaInfo.Bottom > (presetInfo.Tilt - (((presetInfo.Zoom * 9) + 31) / 32))) 
			);
		}

		/// <summary>
		/// Zoom must lie within Tele..Wide; a zoom below Tele or above Wide marks it out.
		/// </summary>
		private static bool checkOutOfRageOfTele(VisibleAreaInfo visibleAreaInfo, IntelligentPresetInfo presetInfo)
		{
			return ((int.MinValue != visibleAreaInfo.Tele)
				&& (visibleAreaInfo.Tele > presetInfo.Zoom) 
			);
		}

		private static bool checkOutOfRageOfWide(VisibleAreaInfo visibleAreaInfo, IntelligentPresetInfo presetInfo)
		{
			return ((int.MinValue != visibleAreaInfo.Wide)
				&& (visibleAreaInfo.Wide < presetInfo.Zoom) 
			);
		}

		protected static bool checkLimit(int panLimitMin, int panLimitMax, int tiltLimitMin, int tiltLimitMax
			, int zoomLimitMin, int zoomLimitMax, IntelligentPresetInfo presetInfo
		)
		{
			return checkLimit(panLimitMin, panLimitMax, presetInfo.Pan)
				|| checkLimit(tiltLimitMin, tiltLimitMax, presetInfo.Tilt)
				|| checkLimit(zoomLimitMin, zoomLimitMax, presetInfo.Zoom);
		}

		/// <summary>
		/// Bounds are inclusive: with min 0 and max 100, only values such as -1 or 101 are flagged.
		/// </summary>
		private static bool checkLimit(int limitMin, int limitMax, int targetValue)
		{
			return ((limitMin > targetValue) || (limitMax < targetValue));
		}
	}
}
