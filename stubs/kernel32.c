/* Stand-in for kernel32's SetThreadExecutionState, the Windows power API, for machines without
   Windows: keeps the state it is given, returns the one before, and writes each new state to
   standard error. */
#include <stdint.h>
#include <stdio.h>

static _Thread_local uint32_t execution_state;

uint32_t SetThreadExecutionState(uint32_t state)
{
    uint32_t previous = execution_state;
    execution_state = state;
    fprintf(stderr, "SetThreadExecutionState: 0x%08X\n", state);
    return previous;
}
