using System.Collections;
using UnityEngine;
/// <summary>
/// This random generator won't give the same number twice in a row until all numbers have been given. 
/// *EXAMPLE - these numbers:        
///      1 1 2 1 2 3 1 2 3 4 1 2 3 
/// are no good.  The following results are acceptable instead:
///      1 2 3 4 1 4 2 1 3 2 1 3 4 2 3 1 4 1 4 3 4 1 2 4 1 3 2
/// </summary>
public class UniqueRandomGenerator
{
	private int min;
	private int max;

	private ArrayList numbers = new ArrayList();

	/// <summary>
	/// Both ends are inclusive: (1, 4) yields 1, 2, 3 and 4 once each per cycle.
	/// </summary>
	public UniqueRandomGenerator(int min, int max)
	{
		this.min = min;
		this.max = max;

		Reset();
	}

	/// <summary>
	/// Gets the random number.
	/// </summary>
	/// <returns>The random number.</returns>
	public int getRandomNumber()
	{
		// if list is empty, refill it and continue as usual.
		if (numbers.Count == 0)
		{
			// When every value has been drawn, a new cycle starts. The first value of the new
			// cycle can equal the last of the old one.
			Reset();
		}

		// get a random index in the list of numbers.
		int index = UnityEngine.Random.Range(0, numbers.Count);

		// save that number.
		int number = (int)numbers[index];

		// delete number from the list.
		numbers.RemoveAt(index);

		// return the number
		return number;
	}

	/// <summary>
	/// Reset & refill the numbers list.
	/// </summary>
	public void Reset()
	{
		numbers.Clear();

		// If max is int.MaxValue, i++ overflows and the loop never ends.
		for (int i = min; i <= max; i++)
		{
			numbers.Add(i);
		}
	}
}
