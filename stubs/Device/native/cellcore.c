/* Stand-in for the device's cellcore.dll: lineGetGeneralInfo gives the IMEI of the stand-in device,
   taken from the environment variable DEVICE_IMEI, as the serial number of a LINEGENERALINFO. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define LINEERR_INVALPOINTER 0x80000035
#define LINEERR_STRUCTURETOOSMALL 0x8000004D
#define HEADER_SIZE 52

static void put32(unsigned char *buf, int offset, uint32_t value)
{
	memcpy(buf + offset, &value, 4);
}

uint32_t lineGetGeneralInfo(void *hLine, unsigned char *info)
{
	const char *imei = getenv("DEVICE_IMEI");
	uint32_t total, size, i;
	if (hLine == NULL || info == NULL || imei == NULL)
		return LINEERR_INVALPOINTER;
	memcpy(&total, info, 4);
	if (total < HEADER_SIZE)
		return LINEERR_STRUCTURETOOSMALL;
	/* the serial number as UTF-16 with its closing NUL */
	size = 2 * (strlen(imei) + 1);
	memset(info + 4, 0, HEADER_SIZE - 4);
	put32(info, 4, HEADER_SIZE + size);
	if (HEADER_SIZE + size > total)
	{
		put32(info, 8, HEADER_SIZE);
		return 0;
	}
	for (i = 0; i < size / 2; i++)
	{
		info[HEADER_SIZE + 2 * i] = (unsigned char)imei[i];
		info[HEADER_SIZE + 2 * i + 1] = 0;
	}
	put32(info, 8, HEADER_SIZE + size);
	put32(info, 36, size);
	put32(info, 40, HEADER_SIZE);
	return 0;
}
