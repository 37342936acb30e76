/*
 * Stand-in for the Windows print spooler (winspool.Drv) and the printers behind it.
 * Built to libwinspool.Drv.so beside the exes, where Mono's DllImport("winspool.Drv") finds it,
 * with every entry point that Mivolix.Connection.RawPrinterHelper declares.
 *
 * A printer is a folder under the spool folder named by the environment variable NORRELIA_SPOOL
 * (default /var/spool/NorreLia); OpenPrinter fails for a printer whose folder does not exist.
 * Each document becomes one file "<job id>.prn" in that folder, holding the bytes written to it.
 * EnumJobs (level 3) lists those files in job order, and SetJob with JOB_CONTROL_DELETE deletes one.
 */
#include <dirent.h>
#include <limits.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

#define JOB_CONTROL_DELETE 5

typedef struct
{
    char folder[PATH_MAX];
    FILE *document;
    unsigned int jobId;
} PRINTER;

typedef struct
{
    const char *pDocName;
    const char *pOutputFile;
    const char *pDataType;
} DOCINFOA;

typedef struct
{
    unsigned int JobId;
    unsigned int NextJobId;
    unsigned int Reserved;
} JOB_INFO_3;

static const char *SpoolFolder(void)
{
    const char *folder = getenv("NORRELIA_SPOOL");
    return (folder != NULL && folder[0] != '\0') ? folder : "/var/spool/NorreLia";
}

/* Fills ids with the job ids found in the printer's folder, in ascending order; returns the count. */
static unsigned int ListJobs(const PRINTER *printer, unsigned int *ids, unsigned int max)
{
    unsigned int count = 0;
    DIR *dir = opendir(printer->folder);
    struct dirent *entry;
    if (dir == NULL)
    {
        return 0;
    }
    while ((entry = readdir(dir)) != NULL)
    {
        unsigned int id;
        char suffix[8];
        if (sscanf(entry->d_name, "%u.%7s", &id, suffix) == 2 && strcmp(suffix, "prn") == 0 && count < max)
        {
            unsigned int i = count++;
            while (i > 0 && ids[i - 1] > id)
            {
                ids[i] = ids[i - 1];
                i--;
            }
            ids[i] = id;
        }
    }
    closedir(dir);
    return count;
}

int OpenPrinterA(const char *name, PRINTER **handle, void *defaults)
{
    struct stat info;
    PRINTER *printer;
    (void)defaults;
    *handle = NULL;
    if (name == NULL || name[0] == '\0' || strchr(name, '/') != NULL)
    {
        return 0;
    }
    printer = calloc(1, sizeof(PRINTER));
    if (printer == NULL)
    {
        return 0;
    }
    snprintf(printer->folder, sizeof(printer->folder), "%s/%s", SpoolFolder(), name);
    if (stat(printer->folder, &info) != 0 || !S_ISDIR(info.st_mode))
    {
        free(printer);
        return 0;
    }
    *handle = printer;
    return 1;
}

int ClosePrinter(PRINTER *printer)
{
    if (printer == NULL)
    {
        return 0;
    }
    if (printer->document != NULL)
    {
        fclose(printer->document);
    }
    free(printer);
    return 1;
}

/* Starts a document: a new file named by the next job id. Returns the job id, 0 on failure. */
int StartDocPrinterA(PRINTER *printer, int level, const DOCINFOA *docInfo)
{
    static unsigned int ids[4096];
    char path[PATH_MAX + 16];
    unsigned int count;
    (void)level;
    (void)docInfo;
    if (printer == NULL || printer->document != NULL)
    {
        return 0;
    }
    count = ListJobs(printer, ids, sizeof(ids) / sizeof(ids[0]));
    printer->jobId = (count > 0) ? ids[count - 1] + 1 : 1;
    snprintf(path, sizeof(path), "%s/%u.prn", printer->folder, printer->jobId);
    printer->document = fopen(path, "wb");
    return printer->document != NULL ? (int)printer->jobId : 0;
}

int EndDocPrinter(PRINTER *printer)
{
    if (printer == NULL || printer->document == NULL)
    {
        return 0;
    }
    fclose(printer->document);
    printer->document = NULL;
    return 1;
}

int StartPagePrinter(PRINTER *printer)
{
    return printer != NULL && printer->document != NULL;
}

int EndPagePrinter(PRINTER *printer)
{
    return printer != NULL && printer->document != NULL;
}

int WritePrinter(PRINTER *printer, const void *bytes, int count, int *written)
{
    size_t done;
    *written = 0;
    if (printer == NULL || printer->document == NULL || count < 0)
    {
        return 0;
    }
    done = fwrite(bytes, 1, (size_t)count, printer->document);
    fflush(printer->document);
    *written = (int)done;
    return done == (size_t)count;
}

int EnumJobsA(PRINTER *printer, unsigned int firstJob, unsigned int noJobs, unsigned int level,
              JOB_INFO_3 *jobs, unsigned int cbBuf, unsigned int *pcbNeeded, unsigned int *pcReturned)
{
    static unsigned int ids[4096];
    unsigned int count, n, i;
    *pcbNeeded = 0;
    *pcReturned = 0;
    if (printer == NULL || level != 3)
    {
        return 0;
    }
    count = ListJobs(printer, ids, sizeof(ids) / sizeof(ids[0]));
    n = (firstJob < count) ? count - firstJob : 0;
    if (n > noJobs)
    {
        n = noJobs;
    }
    *pcbNeeded = n * sizeof(JOB_INFO_3);
    if (cbBuf < *pcbNeeded)
    {
        return 0;
    }
    for (i = 0; i < n; i++)
    {
        jobs[i].JobId = ids[firstJob + i];
        jobs[i].NextJobId = (firstJob + i + 1 < count) ? ids[firstJob + i + 1] : 0;
        jobs[i].Reserved = 0;
    }
    *pcReturned = n;
    return 1;
}

int SetJobA(PRINTER *printer, unsigned int jobId, unsigned int level, void *job, unsigned int command)
{
    char path[PATH_MAX + 16];
    (void)level;
    (void)job;
    if (printer == NULL || command != JOB_CONTROL_DELETE)
    {
        return 0;
    }
    snprintf(path, sizeof(path), "%s/%u.prn", printer->folder, jobId);
    return unlink(path) == 0;
}
