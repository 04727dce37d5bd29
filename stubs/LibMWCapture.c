/* Stand-in for the Magewell capture SDK library (LibMWCapture), for machines without the device:
   not Magewell's code. Only the functions that MagewellXi100DUsbSdi calls. One attached XI100D USB
   SDI with a name and serial number, a locked signal, and 32-bit BGRA frames of a moving pattern at
   the size and rate that the caller asks for. */
#include <stdint.h>
#include <string.h>
#include "capture_thread.h"

#define SIGNAL_LOCKED 3
#define FOURCC_BGRA ('B' | 'G' << 8 | 'R' << 16 | 'A' << 24)

typedef struct {
    uint16_t family_id, product_id;
    char hardware_version;
    uint8_t firmware_id;
    uint32_t firmware_version, driver_version;
    char family_name[64], product_name[64], firmware_name[64], board_serial_no[16];
    uint8_t board_index, channel_index;
} channel_info;

typedef struct {
    int state;
    char rest[60];
} video_signal_status;

typedef void (*video_capture_callback)(unsigned char *frame, int size, uint64_t timestamp, void *context);

static int instances;
static int channel_open;
static video_capture_callback callback;
static capture_thread capture;

static void deliver(capture_thread *c, unsigned char *frame, int size)
{
    struct timespec now;
    clock_gettime(CLOCK_MONOTONIC, &now);
    callback(frame, size, (uint64_t)now.tv_sec * 10000000 + now.tv_nsec / 100, c->context);
}

int MWCaptureInitInstance(void) { instances++; return 1; }

void MWCaptureExitInstance(void) { if (instances > 0) instances--; }

int MWRefreshDevice(void) { return instances ? 0 : -1; }

int MWGetChannelCount(void) { return instances ? 1 : 0; }

int MWGetChannelInfoByIndex(int index, channel_info *info)
{
    if (!instances || index != 0) return -1;
    memset(info, 0, sizeof *info);
    strcpy(info->family_name, "USB Capture");
    strcpy(info->product_name, "XI100DUSB-SDI");
    strcpy(info->board_serial_no, "B104171207003");
    return 0;
}

void *MWOpenChannel(int board, int channel)
{
    if (!instances || board != 0 || channel != 0) return NULL;
    channel_open = 1;
    return &channel_open;
}

void MWCloseChannel(void *channel) { channel_open = 0; }

int MWGetVideoSignalStatus(void *channel, video_signal_status *status)
{
    if (channel != &channel_open || !channel_open) return -1;
    memset(status, 0, sizeof *status);
    status->state = SIGNAL_LOCKED;
    return 0;
}

void *MWCreateVideoCapture(void *channel, int width, int height, int fourcc, int frame_duration,
                           video_capture_callback cb, void *context)
{
    if (channel != &channel_open || !channel_open || fourcc != FOURCC_BGRA || capture.running) return NULL;
    callback = cb;
    capture.context = context;
    capture.deliver = deliver;
    capture_start(&capture, width, height, frame_duration * 100L);
    return &capture;
}

int MWDestoryVideoCapture(void *video) { capture_stop(&capture); return 0; }
