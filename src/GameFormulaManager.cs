/*
 * Collects the game's score and cost formulas behind GetResult, which picks one by enum and
 * unpacks its float arguments by position. Only the task requirement count is random. None, Count
 * and any unhandled name return 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameFormulaManager
{
    public enum FormulaName
    {
        None = -1,
        NormalNodeAddScore,
        EndGameScore,
        RandomTaskRequirCount,//params float[] args,0 is totalTime,1~~~is costtime 
        AllyEnergy,
        KitchenAddStoreLimitCost,
        Count,
    }

    /// <summary>
    /// Arguments cast to int are truncated, and too few arguments throw IndexOutOfRangeException.
    /// </summary>
    public static float GetResult(FormulaName name,params float[] args)
    {
        switch (name)
        {
            case FormulaName.NormalNodeAddScore:
                {
                    return GetNormalNodeAddScore((int)args[0]);
                }
            case FormulaName.EndGameScore:
                {
                    return GetEndGameScore(args[0], args[1]);
                }

            case FormulaName.RandomTaskRequirCount:
                {
                    return GetCertainTaskRequirCount(args);
                }

            case FormulaName.AllyEnergy:
                {
                    return GetAllyEnergy((int)args[0],args[1],args[2]);
                }
            case FormulaName.KitchenAddStoreLimitCost:
                {
                    return GetKitchenAddStoreLimitCost((int)args[0]);
                }
            default:
                {
                    return 0;
                }
        }
    }

    static int GetNormalNodeAddScore(int count)
    {
        // Example: count 4 gives 4^1.6 ≈ 9.19, ceiled to 10, so the score is 100.
        return 10 * Mathf.CeilToInt(Mathf.Pow(count, 1.6f));
    }

    static int GetEndGameScore(float leftMoveRate,float leftTimeRate)
    {
        return GetLeftMoveScore(leftMoveRate) + GetLeftTimeScore(leftTimeRate);
    }

    static int GetLeftMoveScore(float leftMoveRate)
    {
        // Example: rate 0.25 gives sqrt(25) = 5, times 50 is 250, times 100 is 25000.
        return Mathf.CeilToInt(Mathf.Pow(leftMoveRate * 100, 0.5f) * 50) * 100;
    }

    static int GetLeftTimeScore(float leftTimeRate)
    {
        return Mathf.CeilToInt(Mathf.Pow(leftTimeRate * 100, 0.5f) * 50) * 100;
    }

    static int GetTaskRequirCount(int totalTime, int[] costTimes)
    {
        int maxTime = 0;
        int i;
        for (i = 0; i < costTimes.Length; i++) {
            if (maxTime < costTimes[i])
            {
                maxTime = costTimes[i];
            }
        }
        
        // Example: a total of 60 with costs 10 and 20 gives 60/20 = 3; if every cost is zero or
        // below, the result is 0.
        int res = maxTime != 0 ? totalTime / maxTime : 0;

        return GetCertainTaskRequirCount(res);
    }

    static int GetCertainTaskRequirCount(int requirCount)
    {
        // The float overload of Random.Range includes both ends, so 3 becomes a value from 2.4 to
        // 3.6 and rounds to 2, 3 or 4.
        return Mathf.RoundToInt(requirCount * Random.Range(0.8f,1.2f));
    }
    static int GetCertainTaskRequirCount(params float[] args)
    {
        if (args.Length < 2)
        {
            return 0;
        }

        List<int> costs = new List<int>();
        for (int i = 1; i < args.Length; i++)
        {
            costs.Add((int)args[i]);
        }


        return GetTaskRequirCount((int)args[0], costs.ToArray());
    }

    static float GetAllyEnergy(int count,float petEnergyCF,float levelEnergyCF)
    {
        // Counts up to 4 stay as they are and larger ones double: count 5 with coefficients 1 and
        // 3 gives 10 * 4 / 2 = 20.
        int neededEnergy = count <= 4 ? count : count * 2;
        return neededEnergy * (petEnergyCF + levelEnergyCF) / 2;
    }

    static int GetKitchenAddStoreLimitCost(int times)
    {
        // Example: times 4 gives 4^1.5 = 8, and 8 times 3 is 24.
        return Mathf.RoundToInt(Mathf.Pow(times, 1.5f) * 3);
    }
}
