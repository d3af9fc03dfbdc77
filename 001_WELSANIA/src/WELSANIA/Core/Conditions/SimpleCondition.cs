/*
 * Compares two numbers with a comparators operator; equality uses Mathf.Approximately rather than
 * exact float comparison.
 */
using UnityEngine;

namespace WELSANIA.Core.Conditions
{
    public static class SimpleCondition {
        public static bool Check(int value1, int value2, comparators comparator) {
            // Ints are widened to float, so they share the float comparison logic.
            return Check((float)value1, value2, comparator);
        }

        public static bool Check(float value1, float value2, comparators comparator) {
            switch (comparator) {
                case comparators.eq:
                    return Mathf.Approximately(value1, value2);

                case comparators.lt:
                    return value1 < value2;
                case comparators.lte:
                    return value1 <= value2;
                case comparators.gt:
                    return value1 > value2;
                case comparators.gte:
                    return value1 >= value2;
                // NotEqual and any value outside the named operators land here and yield false.
                default:
                    return false;
            }
        }
    }
}
