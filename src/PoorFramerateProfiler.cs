/*
 * Measures frame times with a Stopwatch and logs a summary after every 15-second window. The owner
 * calls Update once per frame. Each call passes the time since the previous call to the current
 * Period, which keeps the frame count, the min and max milliseconds, and counts of frames over 20
 * ms and over 50 ms. When the watch passes the window, the period is closed with its elapsed
 * seconds. All periods recorded so far are then logged side by side, and Reset opens a new period
 * and restarts the watch. Periods are never removed, so each summary row gains one column per
 * window.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class PoorFramerateProfiler
{
    /// <summary>
    /// Frame durations in milliseconds above these limits count as extremely poor and as poor; a 60
    /// ms frame counts in both.
    /// </summary>
    private static double timeConsideredExtremePoorFramerate = 50;
    private static double timeConsideredPoorFramerate = 20;
    /// <summary>
    /// Length of one period; Update closes the period on the first frame after the watch exceeds
    /// it.
    /// </summary>
    private static TimeSpan timeToMeasure = TimeSpan.FromSeconds( 15 );
    private Period currentPeriod;
    private TimeSpan lastTimeStamp;
    private string name;
    /// <summary>
    /// Every period since construction, in order, with the current one last; each log prints them
    /// all.
    /// </summary>
    private List<Period> profilePeriods;
    private Stopwatch watch = new Stopwatch();

    public PoorFramerateProfiler()
    {
        name = CreateProfilerName();
        profilePeriods = new List<Period>();

        Reset();
    }

    private string CreateProfileNameAdProviders()
    {
        string name = string.Empty;
        return name;
    }

    /// <summary>
    /// Returns "Nothing" followed by a newline, since the local name starts empty.
    /// </summary>
    private string CreateProfilerName()
    {
        string name = string.Empty;
        string separatorName = "\n";
        if ( string.IsNullOrEmpty( name ) )
        {
            name = "Nothing" + separatorName;
        }
        return name;
    }

    /// <summary>
    /// Statistics for one window; minTime starts at double.MaxValue so the first frame always sets
    /// it.
    /// </summary>
    private class Period
    {
        public int frameCounter;
        public double maxTime;
        public double minTime = double.MaxValue;
        public int poorExtremeFramesCounter;
        public int poorFramesCounter;
        private double totalSeconds;

        /// <summary>
        /// Appends this period's column to each of the six rows: frames, poor and extreme counts
        /// with percentages, min and max ms, and average fps as frames over the seconds given to
        /// Stop. The array entries start null, which string concatenation treats as empty. With 900
        /// frames, 45 of them over 20 ms, over 15 seconds, row 1 gets "(45=5.0%) | " and row 5 gets
        /// "60.000 | ".
        /// </summary>
        public void Debug( string[] texts, int index )
        {
            string indexstring = string.Empty;
            double poorFramesPercent = (double) poorFramesCounter / frameCounter * 100;
            double poorExtremeFramesPercent = (double) poorExtremeFramesCounter / frameCounter * 100;
            texts[ 0 ] += indexstring + frameCounter + " | ";
            texts[ 1 ] += indexstring + string.Format( "({0}={1}%) | ", poorFramesCounter, poorFramesPercent.ToString( "0.0" ) );
            texts[ 2 ] += indexstring + string.Format( "({0}={1}%) | ", poorExtremeFramesCounter, poorExtremeFramesPercent.ToString( "0.0" ) );
            texts[ 3 ] += indexstring + minTime.ToString( "0.000" ) + " | ";
            texts[ 4 ] += indexstring + maxTime.ToString( "0.000" ) + " | ";
            texts[ 5 ] += indexstring + ( frameCounter / totalSeconds ).ToString( "0.000" ) + " | ";
        }

        /// <summary>
        /// Counts one frame and folds its length in milliseconds into min, max and both threshold
        /// counters.
        /// </summary>
        public void Profile( TimeSpan deltaElapsed )
        {
            frameCounter++;
            double deltaMilliseconds = deltaElapsed.TotalMilliseconds;
            if ( deltaMilliseconds > maxTime )
            {
                maxTime = deltaMilliseconds;
            }
            if ( deltaMilliseconds < minTime )
            {
                minTime = deltaMilliseconds;
            }
            if ( deltaMilliseconds > timeConsideredPoorFramerate )
            {
                poorFramesCounter++;
            }
            if ( deltaMilliseconds > timeConsideredExtremePoorFramerate )
            {
                poorExtremeFramesCounter++;
            }
        }

        public void Stop( double totalSeconds )
        {
            this.totalSeconds = totalSeconds;
        }
    }

    /// <summary>
    /// Logs the rows built from every stored period in one message, together with the watch time of
    /// the window just closed.
    /// </summary>
    private void DebugLog()
    {
        double totalSeconds = watch.Elapsed.TotalSeconds;

        string[] texts = new string[ 6 ];
        for ( int i = 0; i < profilePeriods.Count; i++ )
        {
            profilePeriods[ i ].Debug( texts, i + 1 );
        }

        UnityEngine.Debug.Log( "Profiling Summery:\n\n" +
                   name + "\n" +
                   string.Format( "Total time: {0}\n", totalSeconds.ToString( "0.000" ) ) +
                   string.Format( "Total frames: {0}\n", texts[ 0 ] ) +
                   string.Format( "Poor frames (time>{0}ms): {1}\n", timeConsideredPoorFramerate.ToString( "0.0" ), texts[ 1 ] ) +
                   string.Format( "Extremely poor frames (time>{0}ms): {1}\n", timeConsideredExtremePoorFramerate.ToString( "0.0" ), texts[ 2 ] ) +
                   string.Format( "Min time : {0}\n", texts[ 3 ] ) +
                   string.Format( "Max time : {0}\n", texts[ 4 ] ) +
                   string.Format( "Average fps : {0}\n", texts[ 5 ] ) );
    }

    /// <summary>
    /// Opens and records a new period, then restarts the watch from zero; lastTimeStamp must also
    /// return to zero or the next delta would be negative.
    /// </summary>
    private void Reset()
    {
        currentPeriod = new Period();
        profilePeriods.Add( currentPeriod );

        watch.Reset();
        watch.Start();
        lastTimeStamp = TimeSpan.Zero;
    }

    public void Update()
    {
        // The first call after Reset measures from the moment the watch started.
        TimeSpan currentElapsedTime = watch.Elapsed;
        TimeSpan deltaElapsed = currentElapsedTime - lastTimeStamp;
        lastTimeStamp = currentElapsedTime;

        currentPeriod.Profile( deltaElapsed );

        // Stop, log and Reset must run in this order, because Reset replaces currentPeriod and
        // restarts the watch.
        if ( currentElapsedTime > timeToMeasure )
        {
            currentPeriod.Stop( currentElapsedTime.TotalSeconds );
            DebugLog();
            Reset();
        }
    }
}
