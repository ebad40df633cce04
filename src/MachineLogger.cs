/*
 * Satisfies IMachineLogger while discarding every exception and message passed in.
 */
using UnityEngine;
using Phoenix.Output;

public class MachineLogger : IMachineLogger
{
    public void Log(System.Exception e)
    {
        return;
    }

    public void Log(Phoenix.Output.LOG_LEVEL level, string msg)
    {
        return;
    }
}
