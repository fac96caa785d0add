/*
 * Logs the digits 0 to 9, one entry each, when SendRequest1 runs, and Response1 adds one to a
 * private counter.
 */
using System.Collections.Generic;
using UnityEngine;

public class PartialClass : Singleton<PartialClass>
{
    private int responseCount;

    public void SendRequest1()
    {
        List<int> numbers = new List<int>()
        {
            0,1,2,3,4,5,6,7,8,9
        };

        numbers.ForEach(item =>
        {
            Debug.Log(item);
        });
    }

    public void Response1()
    {
        responseCount++;
    }
}
