#!/bin/sh
# Stand-in for the DNP DS-RX1 photo printer: starts CUPS and adds a cups-pdf queue named DS-RX1 as
# the default printer, so each print job lands as a PDF in $HOME/PDF, one page a copy.
set -e
running() { lpstat -r 2>/dev/null | grep -q "is running"; }
running || cupsd
for i in $(seq 50); do running && break; sleep 0.2; done
lpadmin -p DS-RX1 -E -v cups-pdf:/ -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd
lpoptions -d DS-RX1 >/dev/null
