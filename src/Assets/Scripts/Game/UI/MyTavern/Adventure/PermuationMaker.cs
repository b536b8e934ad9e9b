/*
 * Builds every ordered selection of r distinct values from 0..n-1 inside the constructor and
 * stores each one as a list in Permutation, giving n!/(n-r)! lists in total.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class PermuationMaker
{
    private int[] _data;
    private int[] _node;
    private int _originN;
    private int _originR;

    public List<List<int>> Permutation { get; private set; }

    public PermuationMaker(int n, int r)
    {
        this.Permutation = new List<List<int>>();
        this._node = new int[r];
        this._data = Enumerable.ToArray<int>((IEnumerable<int>)Enumerable.Range(0, n));
        this._originN = n;
        this._originR = r;
        this.Permutate(n, r);
    }

    private void Swap(int i, int j)
    {
        int num = this._data[i];
        this._data[i] = this._data[j];
        this._data[j] = num;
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
        this.Permutation.Add(intList);
    }

    /// <summary>
    /// Swaps each candidate into position n-1, records it in slot r-1 and recurses on the first n-1
    /// values. It then swaps back so that _data is restored before the next candidate. For n=2 and
    /// r=2 the results are [1,0] then [0,1].
    /// </summary>
    private void Permutate(int n, int r)
    {
        if (r == 0)
        {
            this.Process();
        }
        else
        {
            for (int i = n - 1; i >= 0; --i)
            {
                this.Swap(i, n - 1);
                this._node[r - 1] = this._data[n - 1];
                this.Permutate(n - 1, r - 1);
                this.Swap(i, n - 1);
            }
        }
    }
}
