/*
 * Carries an ally lookup reply: server time, client-time validity and the ally found.
 */
using UnityEngine;
using System;

public class AskAllyResult
{
    public bool authFlag = true;
    public DateTime serverTime = DateTime.MinValue;
    public bool invalidClientTime = false;
    public Ally requestedAlly;
}
