using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Picks an index with probability proportional to its weight, using a cumulative table.
/// </summary>
[System.Serializable]
public class exProbability
{
    List<float> cdf = new List<float>();

    /// <summary>
    /// Weights {1, 1, 2} give the table {0.25, 0.5, 1}.
    /// </summary>
    public void Init(float[] _weights)
    {
        cdf.Clear();

        // Empty weights leave the table empty, so Index returns -1.
        if(_weights.Length == 0)
        {
            return;
        }
        //Calculate the sum
        float sum = 0;
        for(int i=0; i < _weights.Length; ++i)
        {
            sum += _weights[i];
        }

        //First item
        cdf.Add(_weights[0]/sum);
        //Middle items
        for(int i = 1; i < _weights.Length-1; ++i)
        {
            //The first part of the item 
            cdf.Add(_weights[i]/sum);
            //The accumulated part of the item
            cdf[i] += cdf[i-1];
        }
        //The last item is 1
        cdf.Add(1);
    }

    public int Index()
    {
        //Get a random number from the range 0-1
        float x = Random.Range(0f, 1f);

        // Returns the first slot whose cumulative value is above x, or reaches 1 when x is 1.
        for(int i = 0; i < cdf.Count; ++i)
        {
            if(x < cdf[i] || cdf[i] >= 1f)
            {
                return i;
            }
        }
        return -1;
    }
}
