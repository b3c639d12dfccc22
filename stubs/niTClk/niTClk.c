/*
 * Stand-in for the native T-Clock driver (niTClk_64.dll) that the TClock library calls through
 * src/Internal/NativeMethods.cs. No instrument is behind it: it keeps each session's attributes
 * and synchronization state in memory and computes every answer from what it was given.
 * Status: 0 is success, negative an error, positive a warning; niTClk_GetExtendedErrorInfo gives
 * the message of the last error or warning.
 */
#include <math.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define ERROR_INVALID_SESSION (-250001)
#define ERROR_NO_SESSIONS (-250002)
#define ERROR_INVALID_VALUE (-250003)
#define ERROR_NOT_SYNCHRONIZED (-250004)
#define ERROR_OUT_OF_ORDER (-250005)
#define ERROR_TIMEOUT (-250006)
#define WARNING_MIN_TIME_COERCED 250007

#define ATTRIBUTE_START_TRIGGER_MASTER 3
#define ATTRIBUTE_REFERENCE_TRIGGER_MASTER 4
#define ATTRIBUTE_PAUSE_TRIGGER_MASTER 6
#define ATTRIBUTE_TCLK_ACTUAL_PERIOD 8
#define ATTRIBUTE_SAMPLE_CLOCK_DELAY 11

#define OPTION_ALLOW_TCLK_DRIFT 1u
#define LAST_ADJUSTMENT_TYPE 3u

/* The shortest TClk period this stand-in produces: 200 ns, a 5 MHz TClk. */
#define MIN_TCLK_PERIOD 200e-9

enum state { UNSYNCHRONIZED, SETUP_FOR_SENDER, SYNCHRONIZED_TO_SENDER, SYNCHRONIZED, INITIATED };

struct attribute
{
    char *channel;
    int32_t id;
    double real64;
    uint32_t session;
    char *string;
};

struct session
{
    uint32_t id;
    enum state state;
    struct attribute *attributes;
    size_t attributeCount;
};

static struct session *sessionTable;
static size_t sessionCount;
static char lastMessage[512];

static int32_t report(int32_t status, const char *format, ...)
{
    va_list args;
    va_start(args, format);
    vsnprintf(lastMessage, sizeof(lastMessage), format, args);
    va_end(args);
    return status;
}

static struct session *findSession(uint32_t id)
{
    size_t i;
    for (i = 0; i < sessionCount; i++)
    {
        if (sessionTable[i].id == id)
        {
            return &sessionTable[i];
        }
    }
    sessionTable = realloc(sessionTable, (sessionCount + 1) * sizeof(struct session));
    memset(&sessionTable[sessionCount], 0, sizeof(struct session));
    sessionTable[sessionCount].id = id;
    return &sessionTable[sessionCount++];
}

static struct attribute *findAttribute(struct session *session, const char *channel, int32_t id)
{
    size_t i;
    struct attribute *attribute;
    if (channel == NULL)
    {
        channel = "";
    }
    for (i = 0; i < session->attributeCount; i++)
    {
        if (session->attributes[i].id == id && strcmp(session->attributes[i].channel, channel) == 0)
        {
            return &session->attributes[i];
        }
    }
    session->attributes = realloc(session->attributes, (session->attributeCount + 1) * sizeof(struct attribute));
    attribute = &session->attributes[session->attributeCount++];
    memset(attribute, 0, sizeof(struct attribute));
    attribute->channel = strdup(channel);
    attribute->id = id;
    attribute->string = strdup("");
    return attribute;
}

static int32_t checkSession(uint32_t session)
{
    if (session == 0)
    {
        return report(ERROR_INVALID_SESSION, "Session 0 is not a valid session.");
    }
    return 0;
}

static int32_t checkSessions(uint32_t count, const uint32_t *sessions)
{
    uint32_t i;
    if (count == 0 || sessions == NULL)
    {
        return report(ERROR_NO_SESSIONS, "No sessions were given: the session count is 0.");
    }
    for (i = 0; i < count; i++)
    {
        if (sessions[i] == 0)
        {
            return report(ERROR_INVALID_SESSION, "Session 0 at index %u is not a valid session.", i);
        }
    }
    return 0;
}

static int isSynchronized(struct session *session)
{
    return session->state == SYNCHRONIZED || session->state == INITIATED;
}

static int32_t checkSynchronized(uint32_t count, const uint32_t *sessions)
{
    uint32_t i;
    int32_t status = checkSessions(count, sessions);
    for (i = 0; status == 0 && i < count; i++)
    {
        if (!isSynchronized(findSession(sessions[i])))
        {
            status = report(ERROR_NOT_SYNCHRONIZED, "Session %u is not synchronized.", sessions[i]);
        }
    }
    return status;
}

static int32_t checkState(uint32_t count, const uint32_t *sessions, enum state required, const char *step)
{
    uint32_t i;
    int32_t status = checkSessions(count, sessions);
    for (i = 0; status == 0 && i < count; i++)
    {
        if (findSession(sessions[i])->state != required)
        {
            status = report(ERROR_OUT_OF_ORDER, "Session %u is not ready for %s: the sync pulse sender steps run Setup, SynchronizeToSyncPulseSender, then Finish.", sessions[i], step);
        }
    }
    return status;
}

static int32_t checkMinTime(double minTime)
{
    if (!(minTime >= 0))
    {
        return report(ERROR_INVALID_VALUE, "The minimum time %g s is negative.", minTime);
    }
    return 0;
}

/* The session's TClk actual period, to read or to change. */
static double *period(struct session *session)
{
    return &findAttribute(session, "", ATTRIBUTE_TCLK_ACTUAL_PERIOD)->real64;
}

/* Gives each session a TClk period of minTime, or of the shortest period when minTime is shorter.
   With keepSynchronized, a session that is already synchronized keeps its own period. */
static int32_t synchronize(uint32_t count, const uint32_t *sessions, double minTime, int keepSynchronized)
{
    uint32_t i;
    struct session *session;
    double newPeriod = minTime > MIN_TCLK_PERIOD ? minTime : MIN_TCLK_PERIOD;
    int32_t status = checkSessions(count, sessions);
    if (status == 0)
    {
        status = checkMinTime(minTime);
    }
    if (status != 0)
    {
        return status;
    }
    for (i = 0; i < count; i++)
    {
        session = findSession(sessions[i]);
        if (!(keepSynchronized && isSynchronized(session)))
        {
            *period(session) = newPeriod;
        }
        session->state = SYNCHRONIZED;
    }
    if (minTime > 0 && minTime < MIN_TCLK_PERIOD)
    {
        return report(WARNING_MIN_TIME_COERCED, "The minimum time %g s was coerced to the shortest TClk period, %g s.", minTime, MIN_TCLK_PERIOD);
    }
    return 0;
}

static int32_t adjust(uint32_t count, const uint32_t *sessions, double adjustment)
{
    uint32_t i;
    int32_t status = checkSynchronized(count, sessions);
    for (i = 0; status == 0 && i < count; i++)
    {
        if (!(*period(findSession(sessions[i])) + adjustment > 0))
        {
            status = report(ERROR_INVALID_VALUE, "The adjustment %g s leaves session %u with no TClk period.", adjustment, sessions[i]);
        }
    }
    for (i = 0; status == 0 && i < count; i++)
    {
        *period(findSession(sessions[i])) += adjustment;
    }
    return status;
}

static double mean(uint32_t count, const double *values)
{
    uint32_t i;
    double sum = 0;
    for (i = 0; i < count; i++)
    {
        sum += values[i];
    }
    return sum / count;
}

int32_t niTClk_GetExtendedErrorInfo(char *errorString, int32_t errorStringSize)
{
    int32_t needed = (int32_t)strlen(lastMessage) + 1;
    if (errorString == NULL || errorStringSize <= 0)
    {
        return needed;
    }
    snprintf(errorString, (size_t)errorStringSize, "%s", lastMessage);
    return 0;
}

int32_t niTClk_ConfigureForHomogeneousTriggers(uint32_t sessionCount, const uint32_t *sessions)
{
    uint32_t i;
    struct session *session;
    int32_t status = checkSessions(sessionCount, sessions);
    for (i = 0; status == 0 && i < sessionCount; i++)
    {
        session = findSession(sessions[i]);
        findAttribute(session, "", ATTRIBUTE_START_TRIGGER_MASTER)->session = sessions[0];
        findAttribute(session, "", ATTRIBUTE_REFERENCE_TRIGGER_MASTER)->session = sessions[0];
        findAttribute(session, "", ATTRIBUTE_PAUSE_TRIGGER_MASTER)->session = sessions[0];
    }
    return status;
}

int32_t niTClk_Synchronize(uint32_t sessionCount, const uint32_t *sessions, double minTime)
{
    return synchronize(sessionCount, sessions, minTime, 0);
}

int32_t niTClk_SynchronizeWithOptions(uint32_t sessionCount, const uint32_t *sessions, double minTime, uint32_t options)
{
    if ((options & ~OPTION_ALLOW_TCLK_DRIFT) != 0)
    {
        return report(ERROR_INVALID_VALUE, "The synchronization options 0x%x are not valid.", options);
    }
    return synchronize(sessionCount, sessions, minTime, (options & OPTION_ALLOW_TCLK_DRIFT) != 0);
}

int32_t niTClk_SetupForSyncPulseSenderSynchronize(uint32_t sessionCount, const uint32_t *sessions, double minTime)
{
    uint32_t i;
    int32_t status = checkSessions(sessionCount, sessions);
    if (status == 0)
    {
        status = checkMinTime(minTime);
    }
    for (i = 0; status == 0 && i < sessionCount; i++)
    {
        findSession(sessions[i])->state = SETUP_FOR_SENDER;
    }
    return status;
}

int32_t niTClk_SynchronizeToSyncPulseSender(uint32_t sessionCount, const uint32_t *sessions, double minTime)
{
    uint32_t i;
    int32_t status = checkState(sessionCount, sessions, SETUP_FOR_SENDER, "SynchronizeToSyncPulseSender");
    if (status == 0)
    {
        status = checkMinTime(minTime);
    }
    for (i = 0; status == 0 && i < sessionCount; i++)
    {
        findSession(sessions[i])->state = SYNCHRONIZED_TO_SENDER;
    }
    return status;
}

int32_t niTClk_FinishSyncPulseSenderSynchronize(uint32_t sessionCount, const uint32_t *sessions, double minTime)
{
    int32_t status = checkState(sessionCount, sessions, SYNCHRONIZED_TO_SENDER, "FinishSyncPulseSenderSynchronize");
    return status != 0 ? status : synchronize(sessionCount, sessions, minTime, 0);
}

int32_t niTClk_FinishSyncPulseSenderSynchronizeWithAdjustmentType(uint32_t sessionCount, const uint32_t *sessions, double minTime, uint32_t adjustmentType)
{
    if (adjustmentType > LAST_ADJUSTMENT_TYPE)
    {
        return report(ERROR_INVALID_VALUE, "The adjustment type %u is not valid.", adjustmentType);
    }
    return niTClk_FinishSyncPulseSenderSynchronize(sessionCount, sessions, minTime);
}

int32_t niTClk_Initiate(uint32_t sessionCount, const uint32_t *sessions)
{
    uint32_t i;
    int32_t status = checkSynchronized(sessionCount, sessions);
    for (i = 0; status == 0 && i < sessionCount; i++)
    {
        findSession(sessions[i])->state = INITIATED;
    }
    return status;
}

int32_t niTClk_IsDone(uint32_t sessionCount, const uint32_t *sessions, uint16_t *done)
{
    uint32_t i;
    int32_t status = checkSessions(sessionCount, sessions);
    *done = status == 0;
    for (i = 0; status == 0 && i < sessionCount; i++)
    {
        if (findSession(sessions[i])->state != INITIATED)
        {
            *done = 0;
        }
    }
    return status;
}

int32_t niTClk_WaitUntilDone(uint32_t sessionCount, const uint32_t *sessions, double timeout)
{
    uint16_t done = 0;
    struct timespec wait;
    int32_t status = niTClk_IsDone(sessionCount, sessions, &done);
    if (status == 0 && !done && timeout > 0)
    {
        wait.tv_sec = (time_t)timeout;
        wait.tv_nsec = (long)((timeout - (double)wait.tv_sec) * 1e9);
        nanosleep(&wait, NULL);
        status = niTClk_IsDone(sessionCount, sessions, &done);
    }
    if (status == 0 && !done)
    {
        status = report(ERROR_TIMEOUT, "The sessions were not done within the timeout of %g s.", timeout);
    }
    return status;
}

int32_t niTClk_GetAttributeViReal64(uint32_t session, const char *channelName, int32_t attributeId, double *value)
{
    int32_t status = checkSession(session);
    *value = status == 0 ? findAttribute(findSession(session), channelName, attributeId)->real64 : 0;
    return status;
}

int32_t niTClk_SetAttributeViReal64(uint32_t session, const char *channelName, int32_t attributeId, double value)
{
    int32_t status = checkSession(session);
    if (status == 0)
    {
        findAttribute(findSession(session), channelName, attributeId)->real64 = value;
    }
    return status;
}

int32_t niTClk_GetAttributeViSession(uint32_t session, const char *channelName, int32_t attributeId, uint32_t *value)
{
    int32_t status = checkSession(session);
    *value = status == 0 ? findAttribute(findSession(session), channelName, attributeId)->session : 0;
    return status;
}

int32_t niTClk_SetAttributeViSession(uint32_t session, const char *channelName, int32_t attributeId, uint32_t value)
{
    int32_t status = checkSession(session);
    if (status == 0)
    {
        findAttribute(findSession(session), channelName, attributeId)->session = value;
    }
    return status;
}

/* Called with no buffer or a size of 0, returns the size needed; a buffer too small gets what fits
   and the size needed is returned. */
int32_t niTClk_GetAttributeViString(uint32_t session, const char *channelName, int32_t attributeId, int32_t bufSize, char *value)
{
    const char *string;
    int32_t needed;
    int32_t status = checkSession(session);
    if (status != 0)
    {
        return status;
    }
    string = findAttribute(findSession(session), channelName, attributeId)->string;
    needed = (int32_t)strlen(string) + 1;
    if (value == NULL || bufSize <= 0)
    {
        return needed;
    }
    snprintf(value, (size_t)bufSize, "%s", string);
    return needed > bufSize ? needed : 0;
}

int32_t niTClk_SetAttributeViString(uint32_t session, const char *channelName, int32_t attributeId, const char *value)
{
    struct attribute *attribute;
    int32_t status = checkSession(session);
    if (status == 0 && value == NULL)
    {
        status = report(ERROR_INVALID_VALUE, "A string attribute cannot be set to a null pointer.");
    }
    if (status == 0)
    {
        attribute = findAttribute(findSession(session), channelName, attributeId);
        free(attribute->string);
        attribute->string = strdup(value);
    }
    return status;
}

/* The position of the sync pulse within one TClk period, from the session's sample clock delay. */
int32_t niTClk_GetTClkMeasurementForExternalSyncPulse(uint32_t session, double *measurement)
{
    struct session *state;
    int32_t status = checkSynchronized(1, &session);
    *measurement = 0;
    if (status == 0)
    {
        state = findSession(session);
        *measurement = fmod(findAttribute(state, "", ATTRIBUTE_SAMPLE_CLOCK_DELAY)->real64, *period(state));
    }
    return status;
}

int32_t niTClk_AdjustSyncPulseSenderTClkTimebase(uint32_t sessionCount, const uint32_t *sessions, double tclkAdjustment)
{
    return adjust(sessionCount, sessions, tclkAdjustment);
}

int32_t niTClk_AdjustSyncPulseSenderTClkDivisors(uint32_t sessionCount, const uint32_t *sessions, double tclkAdjustment)
{
    return adjust(sessionCount, sessions, tclkAdjustment);
}

/* The offset of the receiver's mean measurement from the sender's, brought within half a period. */
int32_t niTClk_GetTClkAdjustmentForDistributedTClk(double tclkPeriod, uint32_t measurementsForSenderSize, const double *measurementsForSender, uint32_t measurementsForReceiverSize, const double *measurementsForReceiver, double *tclkAdjustment)
{
    double offset;
    *tclkAdjustment = 0;
    if (!(tclkPeriod > 0))
    {
        return report(ERROR_INVALID_VALUE, "The TClk period %g s is not above 0.", tclkPeriod);
    }
    if (measurementsForSenderSize == 0 || measurementsForSender == NULL || measurementsForReceiverSize == 0 || measurementsForReceiver == NULL)
    {
        return report(ERROR_INVALID_VALUE, "Both the sender and the receiver measurements must hold at least one value.");
    }
    offset = mean(measurementsForReceiverSize, measurementsForReceiver) - mean(measurementsForSenderSize, measurementsForSender);
    *tclkAdjustment = offset - tclkPeriod * floor(offset / tclkPeriod + 0.5);
    return 0;
}

/* The spread of the sessions' TClk periods, relative to the shortest, in parts per million. */
int32_t niTClk_GetTClkDriftInPPM(uint32_t sessionCount, const uint32_t *sessions, double minTime, double *maxTClkDriftInPPM)
{
    uint32_t i;
    double shortest = 0;
    double longest = 0;
    double current;
    int32_t status = checkSynchronized(sessionCount, sessions);
    *maxTClkDriftInPPM = 0;
    if (status == 0)
    {
        status = checkMinTime(minTime);
    }
    for (i = 0; status == 0 && i < sessionCount; i++)
    {
        current = *period(findSession(sessions[i]));
        shortest = i == 0 || current < shortest ? current : shortest;
        longest = i == 0 || current > longest ? current : longest;
    }
    if (status == 0)
    {
        *maxTClkDriftInPPM = (longest - shortest) / shortest * 1e6;
    }
    return status;
}
