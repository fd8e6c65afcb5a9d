/*
 * Keeps a fixed ring of samples with a running sum, so the average can be read without adding up
 * every sample. AddValue overwrites the current slot, adjusts the sum and advances the position.
 * Each time the ring wraps, the sum is recomputed from the stored samples, which clears
 * floating-point error built up by the repeated add and subtract.
 */
namespace WellaRia
{
    public class RollingAverage
    {
        float[] sampleValues;
        
        int sampleCount;
        
        float valueSum;
        
        int currentPosition;


        /// <summary>
        /// sampleCount must be positive: with zero the first AddValue indexes past an empty array.
        /// </summary>
        public RollingAverage(int sampleCount)
        {
            sampleValues = new float[sampleCount];
        }

        public void AddValue(float newValue)
        {
            valueSum -= sampleValues[currentPosition];
            valueSum += newValue;

            sampleValues[currentPosition] = newValue;

            currentPosition += 1;

            // sampleCount grows by one on each add until the ring first fills, then stays at the
            // array length; with 3 slots it goes 1, 2, 3, 3.
            if (currentPosition > sampleCount)
            {
                sampleCount++;
            }

            if (currentPosition >= sampleValues.Length)
            {
                currentPosition = 0;
                valueSum = 0;
                foreach (float value in sampleValues)
                {
                    valueSum += value;
                }
            }

        }


        public float AverageValue
        {
            get
            {
                // Before any value is added the average is 0, which avoids dividing by zero.
                if (sampleCount == 0)
                {
                    return 0;
                }

                return valueSum / sampleCount;
            }
        }
    }
}
