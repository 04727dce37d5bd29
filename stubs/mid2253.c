/* Stand-in for the Sensoray 2253 SDK library (mid2253; mid2253_x64 in 64-bit processes), for
   machines without the device: not Sensoray's code. Only the functions that Sensoray2253 and
   SensorayGpioTriggerDevice call. One attached 2253 (device 0) with a serial number and a locked
   signal, 640x480 32-bit BGRA frames of a moving pattern at 30 per second, and GPIO input 1 read from
   the file that S2253_GPIO_FILE names: "1" is pressed, anything else or no file released. */
#include <stdio.h>
#include <stdlib.h>
#include "capture_thread.h"

#define STREAM_TYPE_RGB32 8

typedef int (*s2253_callback)(void *data, int size, int strm, void *context);

static int opened;
static int stream_type = -1;
static s2253_callback callback;
static capture_thread capture;

static void deliver(capture_thread *c, unsigned char *frame, int size)
{
    callback(frame, size, 0, c->context);
}

int S2253_Open(int devid) { if (devid != 0) return -1; opened = 1; return 0; }

int S2253_Close(int devid) { capture_stop(&capture); opened = 0; return 0; }

int S2253_GetSerialNumber(int devid, unsigned int *serial)
{
    if (!opened) return -1;
    *serial = 22530417;
    return 0;
}

int S2253_GetVidStatus(int devid, int *locked, int strm)
{
    if (!opened) return -1;
    *locked = 1;
    return 0;
}

int S2253_SetStreamType(int devid, int type, int strm)
{
    if (!opened || type != STREAM_TYPE_RGB32) return -1;
    stream_type = type;
    return 0;
}

int S2253_RegisterCallback(int devid, s2253_callback cb, int strm, void *context)
{
    callback = cb;
    capture.context = context;
    return 0;
}

int S2253_StartCapture(int devid, int strm)
{
    if (!opened || stream_type != STREAM_TYPE_RGB32 || !callback || capture.running) return -1;
    capture.deliver = deliver;
    capture_start(&capture, 640, 480, 1000000000L / 30);
    return 0;
}

int S2253_StopCapture(int devid, int strm) { capture_stop(&capture); return 0; }

int S2253_GetGpioInput(int devid, int input, int *level)
{
    if (!opened || input != 1) return -1;
    const char *path = getenv("S2253_GPIO_FILE");
    FILE *f = path ? fopen(path, "r") : NULL;
    *level = f && fgetc(f) == '1';
    if (f) fclose(f);
    return 0;
}
