/*
 * Holds two option values, an enable flag and a reset interval, which start as true and
 * LIGHT_RESET_DEFAULT. Equals compares both values so callers can tell whether two copies differ.
 * Clone returns an independent copy. BuildAdminParameter hands each value, with its fixed key, to
 * IntelligentAdminTranslater for adding to a parameter dictionary.
 */
using Selnevel.Intelligent.NetWork.AdminSet;
using System.Collections.Generic;

namespace Selnevel.Intelligent.Model
{
    public class IntelligentOptionSetting : System.ICloneable, IBuildAdminParameter
    {
        /// <summary>
        /// Default interval, applied by Initialize and also forced by
        /// OptionSettingDialogControl.SetValue.
        /// </summary>
        public const int LIGHT_RESET_DEFAULT = 8000;

        /// <summary>
        /// Keys under which BuildAdminParameter passes the flag and the interval to the translator.
        /// </summary>
        public const string LightMeasuresEnableParameterFormat = "vc01";
        public const string LightResetValueParameterFormat = "vc02";

        // 測光リセット　有効/無効
        private bool lightMeasuresEnable;
        public bool LightMeasuresEnable
        {
            get
            {
                return lightMeasuresEnable;
            }
            set
            {
                lightMeasuresEnable = value;
            }
        }

        // 測光リセット　リセット間隔
        private int lightResetValue;
        public int LightResetValue
        {
            get
            {
                return lightResetValue;
            }
            set
            {
                lightResetValue = value;
            }
        }

        public IntelligentOptionSetting()
        {
            Initialize();
        }

        /// <summary>
        /// Restores both defaults; the constructor calls it, and calling it again resets an
        /// existing instance in place.
        /// </summary>
        public void Initialize()
        {
            lightMeasuresEnable = true;
            lightResetValue = LIGHT_RESET_DEFAULT;
        }

        public override bool Equals(object obj)
        {
            // Requires the exact same runtime type, so an instance of a derived type never equals
            // a base instance, even when both values match.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            var target = (IntelligentOptionSetting)obj;

            if (lightMeasuresEnable != target.lightMeasuresEnable)
            {
                return false;
            }
            if (lightResetValue != target.lightResetValue)
            {
                return false;
            }

            return true;
        }

        public object Clone()
        {
            // Both fields are value types, so the memberwise copy shares no state with the
            // original.
            return (IntelligentOptionSetting)this.MemberwiseClone();
        }

        public virtual void BuildAdminParameter(int index, Dictionary<string, string> parameters)
        {
            // The flag goes through the bool helper and the interval through the int helper, each
            // under its own key, into the same dictionary.
            IntelligentAdminTranslater.GenerateBoolParameter(LightMeasuresEnableParameterFormat, lightMeasuresEnable, parameters);
            IntelligentAdminTranslater.GenerateIntParameter(LightResetValueParameterFormat, lightResetValue, parameters);
        }
    }
}
