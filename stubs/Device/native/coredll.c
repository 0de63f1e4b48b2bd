/* Stand-in for the device's coredll.dll: KernelIoControl answers IOCTL_HAL_GET_DEVICEID with a
   DEVICE_ID made from the hex digits of the environment variable DEVICE_ID: its first 10 bytes are
   the preset id, the rest the platform id. Any other code, no DEVICE_ID or too small a buffer gives
   FALSE. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define IOCTL_HAL_GET_DEVICEID 0x01010054
#define HEADER_SIZE 20
#define PRESET_BYTES 10

static void put32(unsigned char *buf, int offset, uint32_t value)
{
	memcpy(buf + offset, &value, 4);
}

int KernelIoControl(int code, void *in, int inSize, unsigned char *out, int outSize, int *returned)
{
	const char *hex = getenv("DEVICE_ID");
	unsigned char id[256];
	int count = 0;
	if (code != IOCTL_HAL_GET_DEVICEID || hex == NULL || out == NULL)
		return 0;
	while (count < (int)sizeof(id) && 2 * count + 1 < (int)strlen(hex) && sscanf(hex + 2 * count, "%2hhx", &id[count]) == 1)
		count++;
	if (count < PRESET_BYTES || outSize < HEADER_SIZE + count)
		return 0;
	put32(out, 0, HEADER_SIZE + count);
	put32(out, 4, HEADER_SIZE);
	put32(out, 8, PRESET_BYTES);
	put32(out, 12, HEADER_SIZE + PRESET_BYTES);
	put32(out, 16, count - PRESET_BYTES);
	memcpy(out + HEADER_SIZE, id, count);
	if (returned != NULL)
		*returned = HEADER_SIZE + count;
	return 1;
}
