/*
 * Stand-in for the DGT electronic board driver (DGTEBDLL.DLL), which belongs to a device and
 * cannot be had here. It keeps the callbacks that DgtElectronicBoard registers, reports each
 * command that would reach the board through the Status callback as one line of text, and
 * exports _DGTDLL_StandIn_Input, which plays the board's own input (a moved piece, a scan, a new
 * game) by calling the registered callback of that name.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef int (*DgtCallback)(const char *data);

static const char *names[] = {
    "Scan", "Status", "NewGame", "WhiteMoveInput", "BlackMoveInput",
    "WhiteMoveNow", "BlackMoveNow", "StartSetup", "StopSetupWTM", "StopSetupBTM"
};
enum { SCAN, STATUS, NEWGAME, WHITEMOVEINPUT, BLACKMOVEINPUT,
       WHITEMOVENOW, BLACKMOVENOW, STARTSETUP, STOPSETUPWTM, STOPSETUPBTM, CALLBACKS };

static DgtCallback callbacks[CALLBACKS];

static int Register(int which, DgtCallback callback)
{
    callbacks[which] = callback;
    return 0;
}

int _DGTDLL_RegisterScanFunc(DgtCallback f) { return Register(SCAN, f); }
int _DGTDLL_RegisterStatusFunc(DgtCallback f) { return Register(STATUS, f); }
int _DGTDLL_RegisterNewGameFunc(DgtCallback f) { return Register(NEWGAME, f); }
int _DGTDLL_RegisterWhiteMoveInputFunc(DgtCallback f) { return Register(WHITEMOVEINPUT, f); }
int _DGTDLL_RegisterBlackMoveInputFunc(DgtCallback f) { return Register(BLACKMOVEINPUT, f); }
int _DGTDLL_RegisterWhiteMoveNowFunc(DgtCallback f) { return Register(WHITEMOVENOW, f); }
int _DGTDLL_RegisterBlackMoveNowFunc(DgtCallback f) { return Register(BLACKMOVENOW, f); }
int _DGTDLL_RegisterStartSetupFunc(DgtCallback f) { return Register(STARTSETUP, f); }
int _DGTDLL_RegisterStopSetupWTMFunc(DgtCallback f) { return Register(STOPSETUPWTM, f); }
int _DGTDLL_RegisterStopSetupBTMFunc(DgtCallback f) { return Register(STOPSETUPBTM, f); }

/* What the board would show is reported as "Command arguments" through the Status callback. */
static int Report(const char *command, const char *text, int number, int hasNumber)
{
    char *line;
    int size;
    if (text == NULL)
        text = "";
    size = (int)(strlen(command) + strlen(text) + 32);
    line = malloc(size);
    if (line == NULL)
        return -1;
    if (hasNumber && text[0] != '\0')
        snprintf(line, size, "%s %s %d", command, text, number);
    else if (hasNumber)
        snprintf(line, size, "%s %d", command, number);
    else
        snprintf(line, size, "%s %s", command, text);
    if (callbacks[STATUS] != NULL)
        callbacks[STATUS](line);
    free(line);
    return 0;
}

int _DGTDLL_WritePosition(const char *fen) { return Report("WritePosition", fen, 0, 0); }
int _DGTDLL_DisplayClockMessage(const char *message, int time) { return Report("DisplayClockMessage", message, time, 1); }
int _DGTDLL_EndDisplay(int c) { return Report("EndDisplay", NULL, c, 1); }
int _DGTDLL_SetAutoRotation(int autorotate) { return Report("SetAutoRotation", NULL, autorotate, 1); }
int _DGTDLL_ShowDialog(int dummy) { return Report("ShowDialog", NULL, dummy, 1); }
int _DGTDLL_HideDialog(int dummy) { return Report("HideDialog", NULL, dummy, 1); }

/* Plays the board's input: calls the callback named by the first argument with data. */
int _DGTDLL_StandIn_Input(const char *callback, const char *data)
{
    int i;
    for (i = 0; i < CALLBACKS; i++)
    {
        if (callback != NULL && strcmp(callback, names[i]) == 0)
            return callbacks[i] != NULL ? callbacks[i](data) : -1;
    }
    return -1;
}
