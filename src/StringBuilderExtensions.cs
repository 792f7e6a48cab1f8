using System.Text;

public static class StringBuilderExtensions
{

    /// <summary>
    /// Appends the number with a comma between thousands ("1,000") one character at a time, so no
    /// string is allocated.
    /// </summary>
    public static StringBuilder AppendWithThousandsSeparatorNoAlloc(this StringBuilder builder, int value)
    {
        long rest = value;
        if (rest < 0)
        {
            builder.Append('-');
            rest = -rest;
        }
        long divisor = 1;
        int digits = 1;
        while (divisor * 10 <= rest)
        {
            divisor *= 10;
            digits++;
        }
        for (; divisor > 0; divisor /= 10)
        {
            builder.Append((char)('0' + rest / divisor % 10));
            digits--;
            if (digits > 0 && digits % 3 == 0)
            {
                builder.Append(',');
            }
        }
        return builder;
    }
}
