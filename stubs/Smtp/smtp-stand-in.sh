#!/bin/sh
# Stand-in for an SMTP server (the one AppointmentExporter sends its e-mail reminders through).
# Debian's python3-aiosmtpd receives mail on loopback and stores each message as a file in
# the maildir folder's new/ subfolder.
# Settings: SMTP_PORT (default 2525) and SMTP_DIR (default /tmp/smtp-stand-in).
DIR="${SMTP_DIR:-/tmp/smtp-stand-in}"
mkdir -p "$DIR/new" "$DIR/cur" "$DIR/tmp"
exec /usr/bin/python3 -m aiosmtpd -n -l "127.0.0.1:${SMTP_PORT:-2525}" -c aiosmtpd.handlers.Mailbox "$DIR"
