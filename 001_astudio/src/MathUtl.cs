/*
 * Static helpers that shift an int right until it reaches zero, giving a signed bit length and a
 * count of set bits.
 */
namespace astudio {
public sealed class MathUtl {
    /// <summary>
    /// Returns bit length rather than floor log2: 8 reaches zero after four shifts, so it returns
    /// 4, -8 returns -4 and 0 returns 0.
    /// </summary>
    public static int Log2(int val) {
        int e = 0;

        if (val < 0) {
            val = -val;

            if (val > 0) {
                do {
                    val >>= 1;
                    e--;
                }
                while (val > 0);
            }
        }
        else if (val > 0) {
            do {
                val >>= 1;
                e++;
            }
            while (val > 0);
        }

        return(e);
    }

    public static int CountBits(int l) {
        int e = 0;

        // Negative input returns 0. Without this guard the loop would never end, because shifting
        // a negative int right keeps its sign bit.
        if (l >= 0) {
            while (l != 0) {
                if ((l & 1) != 0) e++;
                l >>= 1;
            }
        }

        return(e);
    }
}
} // namespace albedex
