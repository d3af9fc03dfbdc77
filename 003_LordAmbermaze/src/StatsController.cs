/*
 * Keeps in-memory integer counters for a fixed set of names, "levels" and "gems". The constructor
 * registers the names and Awake adds each one at 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class StatsController:SingletonConstant<StatsController> {

    Dictionary<string, int> stats_list;
    HashSet<string> stats_names;

    public StatsController() {
        stats_list = new Dictionary<string, int>();
        stats_names = new HashSet<string>();
        stats_names.Add("levels");
        stats_names.Add("gems");
    }

    void Awake() {
        foreach (string stat_name in stats_names) {
            stats_list.Add(stat_name, 0);
        }
    }

    public void increment(string stat_name,int inc_val = 1) {
        // Unknown names are ignored here, and get returns 0 for them, so only the registered names
        // ever count.
        if (!stats_list.ContainsKey(stat_name)) return;
        int val = stats_list[stat_name];
        stats_list[stat_name] = val + inc_val;
    }

    public int get(string stat_name) {
        int ret;
        if (stats_list.TryGetValue(stat_name, out ret)) {
            return ret;
        }
        else {
            return 0;
        }
    }
}
