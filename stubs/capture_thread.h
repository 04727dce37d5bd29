/* Shared by the capture SDK stand-ins in stubs/: a thread that draws a moving test pattern into a
   32-bit BGRA buffer at a fixed rate and hands each frame to the stand-in's delivery function. */
#include <pthread.h>
#include <stdlib.h>
#include <time.h>

typedef struct capture_thread {
    pthread_t thread;
    volatile int running;
    int width, height;
    long frame_ns;
    unsigned char *buffer;
    void (*deliver)(struct capture_thread *capture, unsigned char *frame, int size);
    void *context;
} capture_thread;

/* Diagonal colour bands that move a few pixels each frame, so no two neighbouring frames match. */
static void draw_pattern(unsigned char *p, int width, int height, int frame)
{
    for (int y = 0; y < height; y++)
        for (int x = 0; x < width; x++, p += 4) {
            p[0] = (unsigned char)((x + y + frame * 8) & 0xff);
            p[1] = (unsigned char)((x - y + frame * 4) & 0xff);
            p[2] = (unsigned char)(((x + frame * 8) / 64 % 2) * 0xff);
            p[3] = 0xff;
        }
}

static void *capture_loop(void *arg)
{
    capture_thread *c = arg;
    struct timespec next;
    clock_gettime(CLOCK_MONOTONIC, &next);
    for (int frame = 0; c->running; frame++) {
        draw_pattern(c->buffer, c->width, c->height, frame);
        c->deliver(c, c->buffer, c->width * c->height * 4);
        next.tv_nsec += c->frame_ns;
        next.tv_sec += next.tv_nsec / 1000000000L;
        next.tv_nsec %= 1000000000L;
        clock_nanosleep(CLOCK_MONOTONIC, TIMER_ABSTIME, &next, NULL);
    }
    return NULL;
}

static void capture_start(capture_thread *c, int width, int height, long frame_ns)
{
    c->width = width;
    c->height = height;
    c->frame_ns = frame_ns;
    c->buffer = malloc((size_t)width * height * 4);
    c->running = 1;
    pthread_create(&c->thread, NULL, capture_loop, c);
}

/* Returns once the last frame has been delivered. */
static void capture_stop(capture_thread *c)
{
    if (!c->running)
        return;
    c->running = 0;
    pthread_join(c->thread, NULL);
    free(c->buffer);
}
