/* Stand-in for EKUSB.dll, the SDK of the EK305 photo printer, and for the printer behind it: one
   EK305 on USB. Each image it is sent is written as a PPM file, ek305_N.ppm in the current folder.
   Only what the project calls: EKInit, EKSearchPrinters, EKSendImagePrint, EKGetTotalPrintCount. */
#include <stdint.h>
#include <stdio.h>
#include <string.h>

enum { Error_NoError = 0, Error_DeviceNotFound = 100, Error_FuncParamError = 201, PRN_EK305 = 3100 };

typedef struct { int16_t usbNo; int16_t printerID; char serialNo[6]; int16_t mediaType; } EKIDinfo;
typedef struct { int32_t left, top, right, bottom; } RECT;
typedef struct { int16_t x, y; } POINTS;
typedef struct { intptr_t baseAddr; int32_t rowBytes; RECT bounds; } EKBandImageParams;
typedef struct { int32_t ver, flags1, reserved1; POINTS printPixel; int16_t sidePrint, printCount; } EKPrinterParams;
typedef void (*PFNACBfunc)(int32_t dwErr, int16_t PrintFlag, int16_t PrintUsbNo, int32_t nJid, int32_t CopyNumber);

static int initialized;
static uint32_t printed;

void EKInit(void)
{
    initialized = 1;
}

uint32_t EKSearchPrinters(EKIDinfo *pIDInfo, int32_t infoSize, int32_t *pSizeNeeded, int32_t *pinfoNum)
{
    *pSizeNeeded = sizeof(EKIDinfo);
    *pinfoNum = initialized;
    if (!initialized)
        return Error_DeviceNotFound;
    if (infoSize < (int32_t)sizeof(EKIDinfo))
        return Error_FuncParamError;
    memset(pIDInfo, 0, sizeof(EKIDinfo));
    pIDInfo->printerID = PRN_EK305;
    memcpy(pIDInfo->serialNo, "A0001", 6);
    return Error_NoError;
}

/* The band is 24-bit rows in blue, green, red order, rowBytes apart, as Windows bitmaps hold them. */
uint32_t EKSendImagePrint(EKPrinterParams *setP, EKBandImageParams *pBandImage, const void *piep, int32_t memClear,
                          PFNACBfunc pfncb, int32_t nJid, EKIDinfo *pIDInfo)
{
    const RECT *b = &pBandImage->bounds;
    int width = b->right - b->left, height = b->bottom - b->top;
    char name[32];
    FILE *file;
    if (pIDInfo->printerID != PRN_EK305)
        return Error_DeviceNotFound;
    if (width <= 0 || height <= 0 || !pBandImage->baseAddr)
        return Error_FuncParamError;
    snprintf(name, sizeof name, "ek305_%u.ppm", printed + 1);
    if (!(file = fopen(name, "wb")))
        return Error_FuncParamError;
    fprintf(file, "P6\n%d %d\n255\n", width, height);
    for (int y = 0; y < height; y++)
    {
        const uint8_t *row = (const uint8_t *)pBandImage->baseAddr + (intptr_t)y * pBandImage->rowBytes;
        for (int x = 0; x < width; x++)
        {
            uint8_t rgb[3] = { row[3 * x + 2], row[3 * x + 1], row[3 * x] };
            fwrite(rgb, 1, 3, file);
        }
    }
    fclose(file);
    printed++;
    printf("EK305 %s: printed %dx%d, %d copies, as %s\n", pIDInfo->serialNo, width, height, setP->printCount, name);
    fflush(stdout);
    if (pfncb)
        pfncb(Error_NoError, 1, pIDInfo->usbNo, nJid, setP->printCount);
    return Error_NoError;
}

/* Mono (amd64) passes the EKIDinfo that C# gives by value on the stack, not in registers as gcc
   expects a 12-byte struct; a parameter over 16 bytes, which gcc reads from the stack, takes it. */
typedef struct { EKIDinfo info; char stack[8]; } EKIDinfoOnStack;

uint32_t EKGetTotalPrintCount(uint32_t *pdwCount, EKIDinfoOnStack pIDInfo)
{
    if (pIDInfo.info.printerID != PRN_EK305)
        return Error_DeviceNotFound;
    *pdwCount = printed;
    return Error_NoError;
}
