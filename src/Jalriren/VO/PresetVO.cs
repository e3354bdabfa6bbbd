/*
 * Preset holding equipment, passive abilities, skills and magics together with lists of error
 * levels and error messages.
 */
using System.Collections.Generic;

namespace Jalriren.VO
{
    /// <summary>
    /// プリセットのVO
    /// </summary>
    public class PresetVO
    {
        public List<EquipmentVO> equipments;
        public List<int> errorLevels;
        public List<string> errorMessages;

        public List<PassiveAbilityVO> passives;
        public List<ActiveAbilityVO> skills;
        public List<ActiveAbilityVO> magics;

        /// <summary>
        /// Every list starts empty, never null, so callers can Add straight away.
        /// </summary>
        public PresetVO()
        {
            this.equipments = new List<EquipmentVO>();
            this.errorLevels = new List<int>();
            this.errorMessages = new List<string>();

            this.passives = new List<PassiveAbilityVO>();
            this.skills = new List<ActiveAbilityVO>();
            this.magics = new List<ActiveAbilityVO>();
        }
    }
}
