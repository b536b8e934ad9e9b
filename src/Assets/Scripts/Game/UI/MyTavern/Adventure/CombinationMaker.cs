/*
 * Builds every r-element subset of 0..n-1 by recursion inside the constructor and stores each
 * subset as a list in Combination.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

internal class CombinationMaker
{
    private int[] _data;
    private int[] _node;
    private int _originN;
    private int _originR;

    public List<List<int>> Combination { get; private set; }

    public CombinationMaker(int n, int r)
    {
        this.Combination = new List<List<int>>();
        this._node = new int[r];
        this._data = Enumerable.ToArray<int>((IEnumerable<int>)Enumerable.Range(0, n));
        this._originN = n;
        this._originR = r;
        this.Combine(n, r);
    }

    private void Process()
    {
        List<int> intList = new List<int>();
        for (int index = this._originR - 1; index >= 0; --index)
        {
            Console.WriteLine(this._node[index]);
            intList.Add(this._node[index]);
        }
        Console.WriteLine("\n");
        this.Combination.Add(intList);
    }

    /// <summary>
    /// Puts _data[n-1] into slot r-1 and recurses, then recurses again without it. For n=3 and r=2
    /// this yields [2,1], [2,0] and [1,0]. Process reads the slots from r-1 down, so each list
    /// comes out in descending order.
    /// </summary>
    private void Combine(int n, int r)
    {
        if (r == 0)
        {
            this.Process();
        }
        else
        {
            if (n < r)
                return;
            this._node[r - 1] = this._data[n - 1];
            this.Combine(n - 1, r - 1);
            this.Combine(n - 1, r);
        }
    }
}
