/*
 * Finds the smallest _distanceToEnshrined among a list of bubbles, given either directly or
 * wrapped in BubbleToDestroyInfo entries. Both overloads scan linearly from the first element and
 * return zero for an empty list, so a zero result cannot tell an empty list from a true minimum of
 * zero.
 */
using System.Collections.Generic;

public static class MathUtil
{
    public static int getMinDistance(List<Bubble> bubbles)
    {
        if (bubbles.Count == 0)
        {
            return 0;
        }
        int distanceTarget = bubbles[0]._distanceToEnshrined;

        for (int i = 1; i < bubbles.Count; i++)
        {
            if (bubbles[i]._distanceToEnshrined < distanceTarget)
            {
                distanceTarget = bubbles[i]._distanceToEnshrined;
            }
        }
        return distanceTarget;
    }
    
    public static int getMinDistance(List<BubbleToDestroyInfo> bubbles)
    {
        if (bubbles.Count == 0)
        {
            return 0;
        }
        int distanceTarget = bubbles[0].bubble._distanceToEnshrined;

        for (int i = 1; i < bubbles.Count; i++)
        {
            if (bubbles[i].bubble._distanceToEnshrined < distanceTarget)
            {
                distanceTarget = bubbles[i].bubble._distanceToEnshrined;
            }
        }
        return distanceTarget;
    }
}
