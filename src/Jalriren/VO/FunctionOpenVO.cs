/*
 * Stores one scenario code for each of ten game functions, among them trade, travel, summon,
 * evolve and matching.
 */
namespace Jalriren.VO
{
    public class FunctionOpenVO
    {
        public int trade_scenario_code;
        public int travel_scenario_code;
        public int cooking_scenario_code;
        public int production_scenario_code;
        public int enchant_scenario_code;
        public int summon_scenario_code;
        public int compose_scenario_code;
        public int evolve_scenario_code;
        public int garden_scenario_code;
        public int matching_scenario_code;
    }
}
