/*
 * Keeps an editing session's rules in an ordered list where a rule's position is its slot. Each
 * rule's state object (Add, Modify, Delete, Exist, NoExist) drives the modified checks, the
 * duplicate-name checks and the state changes after saving. The copy methods store a detection,
 * region or event part of one rule in a scratch object, and the matching paste methods write it
 * onto another rule found by rule number. The builders turn the preset and every slot into admin
 * parameter dictionaries, either as one combined dictionary or as a list of non-empty ones.
 * lockObject guards ruleList, and lockObjectForCameraRuleList guards the reads of the cloned
 * camera list.
 */
namespace Selnevel.Intelligent.Model
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    using Selnevel.Intelligent.NetWork.AdminSet;

    public class IntelligentRuleManager
    {
        public const int RecordCount = 15;

        /// <summary>特有スレッド処理排他オブジェクト</summary>
        private object lockObject;
        /// <summary>
        /// Guards reads of cameraRuleList separately from lockObject, so camera-list lookups do not
        /// wait on work done under the ruleList lock.
        /// </summary>
        private object lockObjectForCameraRuleList;

        /// <summary>
        /// A rule's position in this list is the slot that Get, AddRule, DeleteRule and Remove take
        /// and the index passed to each rule's BuildAdminParameter; RuleNo is a separate value that
        /// the ByRuleNo lookups find by linear search.
        /// </summary>
        private List<IntelligentRuleParameter> ruleList;
        /// <summary>
        /// Holds the objects returned by Clone for each ruleList entry, in the same order;
        /// CloneCameraRuleList replaces the whole list at once.
        /// </summary>
        private List<IntelligentRuleParameter> cameraRuleList;

        public bool IsEnable{ get;  set; }

        /// <summary>
        /// プリセット.
        /// </summary>
        public int Preset{ get;  set; }

        /// <summary>
        /// カメラのプリセット.
        /// </summary>
        public int CameraPreset{ get;  set; }
        public int CurrentIndex{ get;  set; }

        /// <summary>
        /// True whenever the two presets differ, e.g. Preset 3 with CameraPreset 0;
        /// buildAdminParameter then emits the preset, and IsModified reports a change even when no
        /// rule changed.
        /// </summary>
        public bool IsPresetModified
        {
            get { return !(this.Preset == this.CameraPreset); }
        }

        /// <summary>
        /// Scratch rule filled by CopyDetection; stays null until the first copy, and
        /// PasteDetection and IsCopyPasteDetectionSame return early while it is null.
        /// </summary>
        private IntelligentRuleParameter copyDetectionRuleObject;
        public IntelligentRuleParameter CopyDetectionRuleObject
        {
            get
            {
                return this.copyDetectionRuleObject;
            }
        }

        /// <summary>
        /// Scratch rule filled by CopyRegion; it also carries the source Detection so that
        /// CanPasteArea can compare rule types.
        /// </summary>
        private IntelligentRuleParameter copyRegionRuleObject;
        /// <summary>
        /// Scratch rule filled by CopyEvent and read only by PasteEvent.
        /// </summary>
        private IntelligentRuleParameter copyEventRuleObject;

        /// <summary>
        /// False only for the two values tested here: Preset 0 gives false and Preset 2 gives true.
        /// </summary>
        public bool IsCameraFixed
        {
            get
            {
                return int.MinValue != this.Preset
                    && 0 != this.Preset;
            }
        }

        /// <summary>
        /// Both lists start empty, so Get returns null and the ByRuleNo lookups find nothing until
        /// CreateList or Add fills ruleList.
        /// </summary>
        public IntelligentRuleManager()
        {
            this.lockObject = new object();
            this.lockObjectForCameraRuleList = new object();
            this.ruleList = new List<IntelligentRuleParameter>();
            this.cameraRuleList = new List<IntelligentRuleParameter>();
        }

        /// <summary>
        /// Holds lockObject for the whole recursive search, so the list cannot change between the
        /// recursive steps.
        /// </summary>
        public string GetAutoSettingRuleName(int ruleNo)
        {
            lock (this.lockObject)
            {
                return this.getAutoSettingRuleName(ruleNo);
            }
        }

        /// <summary>
        /// Returns the smallest decimal string at or above ruleNo that no live rule uses as
        /// NameAscii, where live means not in Delete or NoExist state. Example: live names "1" and
        /// "2" and a deleted "3", with ruleNo 1: "1" is taken, recurse with 2; "2" is taken,
        /// recurse with 3; the only "3" is deleted, so the result is "3". The recursion depth
        /// equals the number of consecutive taken names.
        /// </summary>
        private string getAutoSettingRuleName(int ruleNo)
        {
            int isExist = 0;
            string fixedRuleName = null;
            for (int i = 0; i < this.ruleList.Count; i++)
            {
                // The match is exact against ToString output, so a name such as "01" does not
                // block rule number 1.
                if (ruleNo.ToString() == ruleList[i].NameAscii)
                {
                    if ((ruleList[i].CurrentState is RuleStateDelete)
                        || (ruleList[i].CurrentState is RuleStateNoExist))
                    {
                        // Skips only this entry; a later live entry with the same name still marks
                        // the name as taken.
                        continue;
                    }
                    isExist = -1;
                    break;
                }
            }
            if (isExist == 0)
            {
                fixedRuleName = ruleNo.ToString();
            }
            else
            {
                // Moves on to the next number and repeats the whole scan for it.
                ruleNo++;
                fixedRuleName = this.getAutoSettingRuleName(ruleNo);
            }
            return fixedRuleName;
        }

        /// <summary>
        /// Builds the clones in a local list and assigns it in one step, so anything holding the
        /// old cameraRuleList keeps an unchanged list.
        /// </summary>
        public void CloneCameraRuleList()
        {
            List<IntelligentRuleParameter> localRuleList = new List<IntelligentRuleParameter>();
            foreach (IntelligentRuleParameter srcParam in this.ruleList)
            {
                localRuleList.Add((IntelligentRuleParameter)srcParam.Clone());
            }
            this.cameraRuleList = localRuleList;
        }

        /// <summary>
        /// Appends with no checks, so the new rule's slot is the previous Count.
        /// </summary>
        public void Add(IntelligentRuleParameter intelligentRuleParameter)
        {
            lock (this.lockObject)
            {
                ruleList.Add(intelligentRuleParameter);
            }
        }

        /// <summary>
        /// Replaces the rule in an existing slot, so the list length stays the same; index must be
        /// from 0 to Count-1. If the rule being replaced is in Delete state, the new rule is put
        /// into Delete state first, so the AddRule call below runs on a rule that is already in
        /// Delete state.
        /// </summary>
        public void AddRule(IntelligentRuleParameter intelligentRuleParameter, int index)
        {
            lock (this.lockObject)
            {
                if (null == intelligentRuleParameter)
                {
                    throw new ArgumentNullException("intelligentRuleParameter == null.");
                }

                // Count < index + 1 is the same test as index >= Count; with 15 slots, index 15
                // throws and index 14 passes.
                if ((0 > index)
                    || (ruleList.Count < (index + 1)))
                {
                    throw new ArgumentOutOfRangeException(
                        "index is out of range"
                        );
                }

                IntelligentRuleParameter oldRuleParam = ruleList[index];
                if (oldRuleParam != null
                    && oldRuleParam.CurrentState is RuleStateDelete)
                {
                    intelligentRuleParameter.ChangeStateOnly(new RuleStateDelete(intelligentRuleParameter));
                }

                intelligentRuleParameter.AddRule();
                ruleList[index] = intelligentRuleParameter;
            }
        }

        /// <summary>
        /// ルールリストのサイズ.
        /// </summary>
        /// <returns>サイズ.</returns>
        public int GetListSize()
        {
            lock (this.lockObject)
            {
                return ruleList.Count;
            }
        }

        /// <summary>
        /// ルールリストから取得する。範囲外の場合はnullを返す。
        /// </summary>
        public IntelligentRuleParameter Get(int index)
        {
            // Returns null for an out-of-range index, where GetFromCameraRuleList, DeleteRule and
            // Remove throw instead.
            lock (this.lockObject)
            {
                if ((0 > index)
                    || (ruleList.Count < (index + 1)))
                {
                    return null;
                }
                return ruleList[index];
            }
        }

        /// <summary>
        /// カメラルールリストから取得
        /// </summary>
        public IntelligentRuleParameter GetFromCameraRuleList(int index)
        {
            // Reads only the cloned list, under its own lock; with an empty list every index
            // throws.
            lock (this.lockObjectForCameraRuleList)
            {
                if ((0 > index)
                    || (cameraRuleList.Count < (index + 1)))
                {
                    throw new ArgumentOutOfRangeException("index is out of range");
                }
                return cameraRuleList[index];
            }
        }

        /// <summary>
        /// カメラルールリストから指定されたルールNoのルールを取得する。
        /// </summary>
        public IntelligentRuleParameter GetByRuleNoFromCameraRuleList(int ruleNo)
        {
            // Uses the same valid-rule search as GetByRuleNo, but on the cloned list; returns null
            // when no valid rule has this number.
            lock (this.lockObjectForCameraRuleList)
            {
                return getByRuleNo(this.cameraRuleList, ruleNo);
            }
        }

        /// <summary>
        /// 指定されたルールNoからルールを取得する。
        /// 該当するルールがなければnullを返す。
        /// </summary>
        /// <param name="ruleNo">ルールNo</param>
        /// <returns>ルール</returns>
        public IntelligentRuleParameter GetByRuleNo(int ruleNo)
        {
            // Returns the first match in slot order, and only among rules whose IsRuleTypeValid is
            // true.
            lock (this.lockObject)
            {
                return getByRuleNo(this.ruleList, ruleNo);
            }
        }

        /// <summary>
        /// Unlike GetByRuleNo, this ignores IsRuleTypeValid and returns the first rule with a
        /// matching RuleNo, whatever its type or state.
        /// </summary>
        public IntelligentRuleParameter GetByRuleNoNocheck(int ruleNo)
        {
            lock (this.lockObject)
            {
                IntelligentRuleParameter intelligentRuleParameter = null;
                foreach (IntelligentRuleParameter ruleParam in this.ruleList)
                {
                    if (ruleNo == ruleParam.RuleNo)
                    {
                        intelligentRuleParameter = ruleParam;
                        break;
                    }
                }
                return intelligentRuleParameter;
            }
        }

        /// <summary>
        /// Uses the same filter as GetByRuleNo, so a rule whose type is not valid counts as absent.
        /// </summary>
        public bool IsRuleExist(int ruleNo)
        {
            lock (this.lockObject)
            {
                return null == getByRuleNo(this.ruleList, ruleNo) ? false : true;
            }
        }

        /// <summary>
        /// 指定されたルールリストから指定されたルールNoの有効なルールを取得する。
        /// </summary>
        protected static IntelligentRuleParameter getByRuleNo(List<IntelligentRuleParameter> ruleList, int ruleNo)
        {
            // Linear scan that returns the first rule matching both RuleNo and IsRuleTypeValid, or
            // null. The callers hold the lock for the list they pass in.
            IntelligentRuleParameter intelRuleParam = null;
            foreach (IntelligentRuleParameter ruleParam in ruleList)
            {
                if ((ruleNo == ruleParam.RuleNo) && ruleParam.IsRuleTypeValid)
                {
                    intelRuleParam = ruleParam;
                    break;
                }
            }
            return intelRuleParam;
        }

        /// <summary>
        /// ルールリストからルールを削除する。
        /// </summary>
        public void DeleteRule(int index)
        {
            // Calls the rule's own DeleteRule and leaves it in its slot, so later slots keep their
            // indexes, unlike Remove.
            lock (this.lockObject)
            {
                //Rangeをチェックする
                if ((0 > index)
                    || (ruleList.Count < (index + 1)))
                {
                    throw new ArgumentOutOfRangeException("index is out of range");
                }

                ruleList[index].DeleteRule();
            }
        }

        /// <summary>
        /// RemoveAt shifts every later entry down by one: removing slot 2 of 5 makes the old slot 3
        /// the new slot 2, which changes the index each of those rules gets in the admin builders.
        /// </summary>
        public void Remove(int index)
        {
            lock (this.lockObject)
            {
                //Rangeをチェックする
                if ((0 > index)
                    || (ruleList.Count < (index + 1)))
                {
                    throw new ArgumentOutOfRangeException("index is out of range");
                }

                ruleList.RemoveAt(index);
            }
        }

        /// <summary>
        /// ルールリストから全てルールを削除する。
        /// </summary>
        public void RemoveAll()
        {
            // Empties ruleList but leaves the copy scratch objects, the presets and cameraRuleList
            // as they are.
            lock (this.lockObject)
            {
                int cnt = ruleList.Count;
                if (cnt == 0)
                {
                    return;
                }
                ruleList.RemoveRange(0, cnt);
            }
        }

        /// <summary>
        /// 指定されたルールNOの検知一覧情報をCopyDetectionRuleObjectに保存します。
        /// </summary>
        public void CopyDetection(int ruleNo)
        {
            // GetByRuleNo takes and releases the lock on its own, and the copy below runs outside
            // the lock. A missing or invalid rule number throws. Each call replaces the previous
            // copied detection.
            IntelligentRuleParameter intelligentRuleParameter = this.GetByRuleNo(ruleNo);
            if (null == intelligentRuleParameter)
            {
                //Rangeをチェックする
                throw new ArgumentOutOfRangeException(string.Format(
                    "ruleNo={0} is out of range.",
                    ruleNo.ToString()));
            }

            IntelligentRuleParameter newRuleObject = new IntelligentRuleParameter();
            intelligentRuleParameter.CopyDetection(newRuleObject);

            // Records the source rule's number on the scratch object.
            newRuleObject.RuleNo = intelligentRuleParameter.RuleNo;
            this.copyDetectionRuleObject = newRuleObject;
        }

        /// <summary>
        /// 指定されたルールNOに対して検知一覧情報を上書きします。
        /// </summary>
        public void PasteDetection(int ruleNo)
        {
            // Does nothing when no detection has been copied yet; an unknown target rule number
            // throws.
            if (null == this.copyDetectionRuleObject)
            {
                return;
            }

            IntelligentRuleParameter intelligentRuleParameter = this.GetByRuleNo(ruleNo);
            if (null == intelligentRuleParameter)
            {
                //Rangeをチェックする
                throw new ArgumentOutOfRangeException(string.Format(
                    "ruleNo={0} is out of range.",
                    ruleNo.ToString()));
            }

            // Copies from the scratch object into the target, so the same copy can be pasted onto
            // several rules.
            this.copyDetectionRuleObject.CopyDetection(intelligentRuleParameter);
        }

        /// <summary>
        /// 指定されたルールNOの範囲情報をCopyRegionRuleObjectに保存します。
        /// </summary>
        public void CopyRegion(int ruleNo)
        {
            // Copies the region part into a new scratch object; a missing or invalid rule number
            // throws.
            IntelligentRuleParameter intelligentRuleParameter = this.GetByRuleNo(ruleNo);
            if (null == intelligentRuleParameter)
            {
                //Rangeをチェックする
                throw new ArgumentOutOfRangeException(string.Format(
                    "ruleNo={0} is out of range.",
                    ruleNo.ToString()));
            }

            IntelligentRuleParameter newRuleObject = new IntelligentRuleParameter();
            intelligentRuleParameter.CopyRegionInfo(newRuleObject);
            // Stores the source rule type on the scratch object; CanPasteArea reads it from there.
            newRuleObject.Detection = intelligentRuleParameter.Detection;
            this.copyRegionRuleObject = newRuleObject;
        }

        /// <summary>
        /// 指定されたルールNOに対して範囲情報を上書きします。
        /// </summary>
        public void PasteRegion(int ruleNo)
        {
            // CanPasteArea is a separate call; this method pastes without consulting it. Does
            // nothing when no region has been copied yet.
            if (null == this.copyRegionRuleObject)
            {
                return;
            }

            IntelligentRuleParameter intelligentRuleParameter = this.GetByRuleNo(ruleNo);
            if (null == intelligentRuleParameter)
            {
                //Rangeをチェックする
                throw new ArgumentOutOfRangeException(string.Format(
                    "ruleNo={0} is out of range.",
                    ruleNo.ToString()));
            }

            this.copyRegionRuleObject.CopyRegionInfo(intelligentRuleParameter);
        }

        /// <summary>
        /// 指定されたルールNOのイベント情報をCopyEventRuleObjectに保存します。
        /// </summary>
        public void CopyEvent(int ruleNo)
        {
            // Copies the event part into a new scratch object, replacing any earlier one; a
            // missing or invalid rule number throws.
            IntelligentRuleParameter intelligentRuleParameter = this.GetByRuleNo(ruleNo);
            if (null == intelligentRuleParameter)
            {
                //Rangeをチェックする
                throw new ArgumentOutOfRangeException(string.Format(
                    "ruleNo={0} is out of range.",
                    ruleNo.ToString()));
            }

            IntelligentRuleParameter newRuleObject = new IntelligentRuleParameter();
            intelligentRuleParameter.CopyEvent(newRuleObject);
            this.copyEventRuleObject = newRuleObject;
        }

        /// <summary>
        /// 指定されたルールNOに対してイベント情報を上書きします。
        /// </summary>
        public void PasteEvent(int ruleNo)
        {
            // Does nothing when no event has been copied yet; an unknown target rule number
            // throws.
            if (null == this.copyEventRuleObject)
            {
                return;
            }

            IntelligentRuleParameter intelligentRuleParameter = this.GetByRuleNo(ruleNo);
            if (null == intelligentRuleParameter)
            {
                //Rangeをチェックする
                throw new ArgumentOutOfRangeException(string.Format(
                    "ruleNo={0} is out of range.",
                    ruleNo.ToString()));
            }

            this.copyEventRuleObject.CopyEvent(intelligentRuleParameter);
        }

        /// <summary>
        /// Returns false when nothing has been copied or the target is not a valid rule; otherwise
        /// compares the Detection held on the scratch object with the target's Detection.
        /// </summary>
        public bool IsCopyPasteDetectionSame(int ruleNo)
        {
            if (null == this.copyDetectionRuleObject)
            {
                return false;
            }

            IntelligentRuleParameter pasteRuleObject = this.GetByRuleNo(ruleNo);
            if (null == pasteRuleObject)
            {
                return false;
            }

            return (this.copyDetectionRuleObject.Detection == pasteRuleObject.Detection);
        }

        /// <summary>
        /// Allows a paste only between rules of matching kind. A region copied from a
        /// PassingDetection rule can go only onto a PassingDetection rule, and a region from any
        /// other type only onto a rule that is not PassingDetection. For example, copying from
        /// PassingDetection and pasting onto another type gives false.
        /// </summary>
        public bool CanPasteArea(int ruleNo)
        {
            if (null == this.copyRegionRuleObject)
            {
                return false;
            }

            IntelligentRuleParameter pasteRuleObject = this.GetByRuleNo(ruleNo);
            if (null == pasteRuleObject)
            {
                return false;
            }

            bool result = false;
            if (IntelligentSettingToolValue.RuleType.PassingDetection != copyRegionRuleObject.Detection)
            {
                result = (IntelligentSettingToolValue.RuleType.PassingDetection != pasteRuleObject.Detection);
            }
            else
            {
                result = (IntelligentSettingToolValue.RuleType.PassingDetection == pasteRuleObject.Detection);
            }

            return result;
        }

        /// <summary>
        /// Stops at the first rule that reports IsModified; an empty list gives false.
        /// </summary>
        public bool IsRuleModified()
        {
            lock (this.lockObject)
            {
                foreach (IntelligentRuleParameter intelligentRuleParameter in this.ruleList)
                {
                    if (intelligentRuleParameter.IsModified)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Checks the preset first and checks the rules only when the preset is unchanged.
        /// </summary>
        public bool IsModified()
        {
            return (this.IsPresetModified || this.IsRuleModified());
        }

        /// <summary>
        /// 指定された数のルールでリストを作成します。
        /// </summary>
        public void CreateList(int size)
        {
            // Clears ruleList, dropping every existing rule and its state, then builds slots 0 to
            // size-1 with the numbers 1 to size, e.g. size 3 gives rules built with 1, 2 and 3. A
            // size of zero or less leaves the list empty.
            lock (this.lockObject)
            {
                ruleList.Clear();
                for (int i = 0; i < size; i++)
                {
                    IntelligentRuleParameter intelligentRuleParameter = new IntelligentRuleParameter(i + 1);
                    ruleList.Add(intelligentRuleParameter);
                }
            }
        }

        /// <summary>
        /// 一括保存用のパラメータを生成します。
        /// プリセットと全ルールのパラメータを一つのディクショナリにまとめます。
        /// </summary>
        /// <returns>ディクショナリ</returns>
        public Dictionary<string, string> BuildAdminParameter()
        {
            // Collects everything into one dictionary: the preset entry first, if the preset
            // changed, then each rule's keys written with its slot index.
            lock (this.lockObject)
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                buildAdminParameter(parameters);
                for (int i = 0; i < ruleList.Count; i++)
                {
                    ruleList[i].BuildAdminParameter(i, parameters);
                }
                return parameters;
            }
        }

        /// <summary>
        /// Produces the same content as BuildAdminParameter, but as separate dictionaries. An empty
        /// dictionary is never added, so the list can be empty: with an unchanged preset and only
        /// one rule yielding keys, it holds exactly one dictionary.
        /// </summary>
        public List<Dictionary<string, string>> BuildAdminParameterList()
        {
            lock (this.lockObject)
            {
                List<Dictionary<string, string>> lsAdminParameter = new List<Dictionary<string, string>>();

                //プリセット番号
                Dictionary<string, string> presetParameter = new Dictionary<string, string>();
                buildAdminParameter(presetParameter);
                if (0 < presetParameter.Count)
                {
                    lsAdminParameter.Add(presetParameter);
                }

                //ルール
                for (int i = 0; i < ruleList.Count; i++)
                {
                    IntelligentRuleParameter intelligentRuleParameter = ruleList[i];

                    Dictionary<string, string> parameters = new Dictionary<string, string>();
                    intelligentRuleParameter.BuildAdminParameter(i, parameters);
                    if (0 < parameters.Count)
                    {
                        lsAdminParameter.Add(parameters);
                    }
                }
                return lsAdminParameter;
            }
        }

        /// <summary>
        /// Counts rules with IsRuleTypeValid true, whatever their state, so a rule in Delete state
        /// whose type is valid is still counted.
        /// </summary>
        public int CountValidRule()
        {
            lock (this.lockObject)
            {
                int num = 0;
                foreach (IntelligentRuleParameter intelligentRuleParameter in this.ruleList)
                {
                    if (intelligentRuleParameter.IsRuleTypeValid)
                    {
                        num++;
                    }
                }
                return num;
            }
        }

        /// <summary>
        /// プリセットが変更されていれば、プリセット番号をディクショナリに追加する.
        /// </summary>
        protected void buildAdminParameter(Dictionary<string, string> parameters)
        {
            // Adds the vc00 entry only when Preset differs from CameraPreset; an unchanged preset
            // adds nothing, so BuildAdminParameterList then leaves out the preset dictionary.
            if (IsPresetModified)
            {
                IntelligentAdminTranslater.GenerateIntParameter("vc00", this.Preset, parameters);
            }
        }

        /// <summary>
        /// Moves only the valid-type rules that are in NoExist state to Exist; every other rule
        /// keeps its state.
        /// </summary>
        public void SetInitialState()
        {
            lock (this.lockObject)
            {
                foreach (IntelligentRuleParameter intelligentRuleParameter in this.ruleList)
                {
                    if (intelligentRuleParameter.IsRuleTypeValid
                        && (intelligentRuleParameter.CurrentState is RuleStateNoExist))
                    {
                        intelligentRuleParameter.ChangeState(new RuleStateExist(intelligentRuleParameter));
                    }
                }
            }
        }

        /// <summary>
        /// Maps the pending states to their settled ones: Add and Modify become Exist, and Delete
        /// becomes NoExist. Rules already in Exist or NoExist are left as they are.
        /// </summary>
        public void SetSavedState()
        {
            lock (this.lockObject)
            {
                foreach (IntelligentRuleParameter intelligentRuleParameter in this.ruleList)
                {
                    if (intelligentRuleParameter.CurrentState is RuleStateAdd
                        || intelligentRuleParameter.CurrentState is RuleStateModify)
                    {
                        intelligentRuleParameter.ChangeState(new RuleStateExist(intelligentRuleParameter));
                    }
                    else if (intelligentRuleParameter.CurrentState is RuleStateDelete)
                    {
                        intelligentRuleParameter.ChangeState(new RuleStateNoExist(intelligentRuleParameter));
                    }
                }
            }
        }

        //RULE名アスキーコードの重複チェック.
        public bool CheckDuplicateNameAscii()
        {
            // Runs the same check as the out overload and discards the two rule numbers.
            int dup1;
            int dup2;
            return this.CheckDuplicateNameAscii(out dup1, out dup2);
        }

        //RULE名アスキーコードの重複チェック.
        public bool CheckDuplicateNameAscii(out int dup1, out int dup2)
        {
            // Compares every pair (i, j) with i < j in slot order and stops at the first pair
            // whose names are equal and non-empty where neither rule is in Delete or NoExist
            // state. Example: live rules in slots 0 and 3 both named "A" give true, with dup1 the
            // slot 0 rule's number and dup2 the slot 3 rule's number. With no such pair, both
            // outputs are -1.
            lock (this.lockObject)
            {
                int count = ruleList.Count;
                for (int i = 0; i < count; i++)
                {
                    for (int j = i + 1; j < count; j++)
                    {
                        if (ruleList[i].NameAscii.Equals(ruleList[j].NameAscii)
                            && !string.IsNullOrEmpty(ruleList[i].NameAscii)
                            && !string.IsNullOrEmpty(ruleList[j].NameAscii))
                        {
                            if ((ruleList[i].CurrentState is RuleStateDelete)
                                || (ruleList[i].CurrentState is RuleStateNoExist)
                                || (ruleList[j].CurrentState is RuleStateDelete)
                                || (ruleList[j].CurrentState is RuleStateNoExist))
                            {
                                // Skips only this pair; other pairs with the same name are still
                                // checked.
                                continue;
                            }

                            dup1 = ruleList[i].RuleNo;
                            dup2 = ruleList[j].RuleNo;
                            return true;
                        }
                    }
                }

                dup1 = -1;
                dup2 = -1;
                return false;
            }
        }

        //RULE名UNICODEコードの重複チェック.
        public bool CheckDuplicateNameUnicode()
        {
            // Runs the same check as the out overload and discards the two rule numbers.
            int dup1;
            int dup2;
            return this.CheckDuplicateNameUnicode(out dup1, out dup2);
        }

        //RULE名UNICODEコードの重複チェック.
        public bool CheckDuplicateNameUnicode(out int dup1, out int dup2)
        {
            // Uses the same pairwise scan and state filter as the ASCII check, but on NameUnicode.
            lock (this.lockObject)
            {
                int count = ruleList.Count;
                for (int i = 0; i < count; i++)
                {
                    for (int j = i + 1; j < count; j++)
                    {
                        if (ruleList[i].NameUnicode.Equals(ruleList[j].NameUnicode)
                            && !string.IsNullOrEmpty(ruleList[i].NameUnicode)
                            && !string.IsNullOrEmpty(ruleList[j].NameUnicode))
                        {
                            if ((ruleList[i].CurrentState is RuleStateDelete)
                                || (ruleList[i].CurrentState is RuleStateNoExist)
                                || (ruleList[j].CurrentState is RuleStateDelete)
                                || (ruleList[j].CurrentState is RuleStateNoExist))
                            {
                                continue;
                            }
                            dup1 = ruleList[i].RuleNo;
                            dup2 = ruleList[j].RuleNo;
                            return true;
                        }
                    }
                }

                dup1 = -1;
                dup2 = -1;
                return false;
            }
        }

        /// <summary>
        /// イベントON、イベントOFFまたは検知のアクションが有効で、メール送信が有効なのに
        /// メールサーバーが設定されていない場合trueを返す。
        /// </summary>
        public bool CheckInvalidMailSetting(IntelligentAllParameters allParameters)
        {
            // Runs the same check as the out overload and discards the rule number.
            int ruleNo;
            return this.CheckInvalidMailSetting(allParameters, out ruleNo);
        }

        /// <summary>
        /// A null allParameters throws before the lock is taken. Returns true with the first rule
        /// in slot order that has an on-event, off-event or detect action enabled and mail sending
        /// on while MailServer is null or empty; otherwise ruleNo is -1.
        /// </summary>
        public bool CheckInvalidMailSetting(IntelligentAllParameters allParameters, out int ruleNo)
        {
            if (null == allParameters)
            {
                throw new ArgumentNullException("allParameters");
            }

            lock (this.lockObject)
            {
                foreach (IntelligentRuleParameter intelligentRuleParameter in this.ruleList)
                {
                    if (intelligentRuleParameter.IsOnEventActionEnable
                        || intelligentRuleParameter.IsOffEventActionEnable
                        || intelligentRuleParameter.IsDetectActionEnable)
                    {
                        if (intelligentRuleParameter.IsSendMailEnable
                            && string.IsNullOrEmpty(allParameters.MailServer))
                        {
                            ruleNo = intelligentRuleParameter.RuleNo;
                            return true;
                        }
                    }
                }

                ruleNo = -1;
                return false;
            }
        }

        /// <summary>
        /// ビデオ記録が有効になっており、かつアップロードアクションが"しない"に設定しているときtrueを返す。
        /// </summary>
        [System.Obsolete("代わりにCheckInvalidRecordingSetting()を使用して下さい。")]
        public bool CheckInvalidUploadSetting()
        {
            // Reads the upload action from the running App object through Application.Current, so
            // it needs that App instance. It returns no rule number.
            lock (this.lockObject)
            {
                foreach (IntelligentRuleParameter intelligentRuleParameter in this.ruleList)
                {
                    if (intelligentRuleParameter.IsOnEventActionEnable
                        || intelligentRuleParameter.IsOffEventActionEnable
                        || intelligentRuleParameter.IsDetectActionEnable)
                    {
                        if (intelligentRuleParameter.IsVideoRecordingEnable
                            && ((App)Application.Current).AllParameters.UploadAction == IntelligentSettingToolValue.UploadAction.None)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// ビデオ記録が有効で、記録先(SDカードまたはアップロード)が設定されていないときtrueを返す。
        /// </summary>
        public bool CheckInvalidRecordingSetting(IntelligentAllParameters allParameters)
        {
            // Runs the same check as the out overload and discards the rule number.
            int ruleNo;
            return this.CheckInvalidRecordingSetting(allParameters, out ruleNo);
        }
        /// <summary>
        /// For each rule with any action enabled and video recording on: if RecordingAction is set,
        /// the rule is flagged only when SdAction is false; if RecordingAction is not set, the rule
        /// is flagged when UploadAction is None. Example: RecordingAction true with SdAction false
        /// returns that rule's number. When no rule is flagged, ruleNo is -1.
        /// </summary>
        public bool CheckInvalidRecordingSetting(IntelligentAllParameters allParameters, out int ruleNo)
        {
            if (null == allParameters)
            {
                throw new ArgumentNullException("allParameters");
            }

            lock (this.lockObject)
            {
                foreach (IntelligentRuleParameter intelligentRuleParameter in this.ruleList)
                {
                    if (intelligentRuleParameter.IsOnEventActionEnable
                        || intelligentRuleParameter.IsOffEventActionEnable
                        || intelligentRuleParameter.IsDetectActionEnable)
                    {
                        if (intelligentRuleParameter.IsVideoRecordingEnable)
                        {
                            if (allParameters.RecordingAction)
                            {
                                if (allParameters.SdAction == true)
                                {
                                    // Moves on to the next rule, which also skips the upload check
                                    // for this one.
                                    continue;
                                }
                                ruleNo = intelligentRuleParameter.RuleNo;
                                return true;
                            }

                            if (allParameters.UploadAction == IntelligentSettingToolValue.UploadAction.None)
                            {
                                ruleNo = intelligentRuleParameter.RuleNo;
                                return true;
                            }
                        }
                    }
                }

                ruleNo = -1;
                return false;
            }
        }

        /// <summary>
        /// True if any rule, in any slot, is in Add state.
        /// </summary>
        public bool IsStateAddExist()
        {
            lock (this.lockObject)
            {
                foreach (IntelligentRuleParameter intelligentRuleParameter in this.ruleList)
                {
                    if (intelligentRuleParameter.CurrentState is RuleStateAdd)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// True if any rule is in Modify state.
        /// </summary>
        public bool IsStateModifyExist()
        {
            lock (this.lockObject)
            {
                foreach (IntelligentRuleParameter intelligentRuleParameter in this.ruleList)
                {
                    if (intelligentRuleParameter.CurrentState is RuleStateModify)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// True if any rule is in Delete state.
        /// </summary>
        public bool IsStateDeleteExist()
        {
            lock (this.lockObject)
            {
                foreach (IntelligentRuleParameter intelligentRuleParameter in this.ruleList)
                {
                    if (intelligentRuleParameter.CurrentState is RuleStateDelete)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 「未設定」のルールNoの配列.
        /// </summary>
        public string[] GetRuleTypeNoneArray()
        {
            // Lists, as strings in slot order, the numbers of rules whose Detection is
            // RuleTypeNone, whatever their state; returns an empty array when there are none. The
            // local named ruleList hides the field, which is reached through this.ruleList.
            lock (this.lockObject)
            {
                List<string> ruleList = new List<string>();
                foreach (IntelligentRuleParameter ruleParam in this.ruleList)
                {
                    if (ruleParam.Detection == IntelligentSettingToolValue.RuleType.RuleTypeNone)
                    {
                        ruleList.Add(ruleParam.RuleNo.ToString());
                    }
                }

                return ruleList.ToArray();
            }
        }

        /// <summary>
        /// Asks each rule to correct its own values; the list itself is not changed.
        /// </summary>
        public void CorrectRuleValues()
        {
            lock (this.lockObject)
            {
                foreach (IntelligentRuleParameter ruleParam in this.ruleList)
                {
                    ruleParam.CorrectValues();
                }
            }
        }

        /// <summary>
        /// Passes the same scale and isCameraFixed to every rule; isCameraFixed comes from the
        /// caller, not from IsCameraFixed.
        /// </summary>
        public void CorrectRuleValues(double scale, bool isCameraFixed)
        {
            lock (this.lockObject)
            {
                foreach (IntelligentRuleParameter ruleParam in this.ruleList)
                {
                    ruleParam.CorrectValues(
                        scale,
                        isCameraFixed);
                }
            }
        }

        /// <summary>
        /// 描画設定が不正なルールがあるときtrueを返す。
        /// </summary>
        public bool CheckInvalidDrawSetting()
        {
            // Stops at the first rule that reports an invalid draw setting, checking every slot
            // whatever its state.
            lock (this.lockObject)
            {
                foreach (IntelligentRuleParameter ruleParam in this.ruleList)
                {
                    if (ruleParam.CheckInvalidDrawSetting())
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// ルール名のアスキーコードは空のときtrueを返す。
        /// </summary>
        public bool CheckNameAsciiEmpty()
        {
            // Stops at the first rule that reports an empty ASCII name, checking every slot
            // whatever its state.
            lock (this.lockObject)
            {
                foreach (IntelligentRuleParameter ruleParam in ruleList)
                {
                    if (ruleParam.CheckNameAsciiEmpty())
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// 指定検知があればtrue。
        /// </summary>
        public bool IsDetectionExist(IntelligentSettingToolValue.RuleType ruleType)
        {
            // Compares only Detection, so rules in Delete or NoExist state also count.
            bool resultExist = false;

            lock (this.lockObject)
            {
                foreach (IntelligentRuleParameter ruleParam in ruleList)
                {
                    if (ruleType == ruleParam.Detection)
                    {
                        resultExist = true;
                        break;
                    }
                }
            }

            return resultExist;
        }

        /// <summary>
        /// 受信映像のQVGA設定と、ルールのQVGA設定が異なるルールがあるときtrueを返す。
        /// </summary>
        public bool IsAspectRatioChanged()
        {
            // Skips rules of type RuleTypeNone and flags the first rule whose QVGA setting differs
            // from the received video's; the two tests together are an exclusive-or. Example:
            // received video QVGA with a rule that is not QVGA gives true.
            bool changed = false;

            lock (this.lockObject)
            {
                foreach (IntelligentRuleParameter intelligentRuleParameter in ruleList)
                {
                    if (IntelligentSettingToolValue.RuleType.RuleTypeNone == intelligentRuleParameter.Detection)
                    {
                        continue;
                    }

                    if ((IntelligentRuleParameter.IsReceivingVideoQVGA() && !intelligentRuleParameter.IsVideoQVGA())
                        || (!IntelligentRuleParameter.IsReceivingVideoQVGA() && intelligentRuleParameter.IsVideoQVGA()))
                    {
                        changed = true;
                        break;
                    }
                }
            }

            return changed;
        }
    }
}
