#!/usr/bin/env bash
# Local SFTP server for the reconciliation download (not a stand-in: Debian's openssh-server).
# Idempotent, run as root: installs sshd when missing, creates the user and the reconciliation
# directory, puts the sample files in place and starts sshd on 127.0.0.1:2222 unless it listens.
set -euo pipefail

HOST=127.0.0.1
PORT=2222
SFTP_USER=recon
SFTP_PASSWORD=recon-pass
DIR=/srv/reconciliation
STATE=/var/lib/recon-sshd
here=$(cd "$(dirname "$0")" && pwd)

if [ ! -x /usr/sbin/sshd ]; then
  export DEBIAN_FRONTEND=noninteractive
  apt-get update -qq
  apt-get install -y -qq openssh-server >/dev/null
fi

id "$SFTP_USER" >/dev/null 2>&1 || useradd --create-home --shell /bin/bash "$SFTP_USER"
echo "$SFTP_USER:$SFTP_PASSWORD" | chpasswd

mkdir -p "$DIR" "$STATE" /run/sshd
cp "$here"/files/*.csv "$DIR"/
chmod 755 "$DIR"
chmod 644 "$DIR"/*.csv

[ -f "$STATE/host_key" ] || ssh-keygen -q -t ed25519 -N '' -f "$STATE/host_key"
# The host key's fingerprint, for SftpOptions.HostKeyFingerprint.
ssh-keygen -lf "$STATE/host_key.pub" | cut -d' ' -f2 > "$STATE/host_key.fingerprint"
cat > "$STATE/sshd_config" <<CONF
ListenAddress $HOST
Port $PORT
HostKey $STATE/host_key
PidFile $STATE/sshd.pid
PasswordAuthentication yes
KbdInteractiveAuthentication no
UsePAM no
PermitRootLogin no
AllowUsers $SFTP_USER
Subsystem sftp internal-sftp
CONF

if ! ss -ltn "sport = :$PORT" | grep -q ":$PORT"; then
  /usr/sbin/sshd -f "$STATE/sshd_config"
  for _ in $(seq 50); do
    ss -ltn "sport = :$PORT" | grep -q ":$PORT" && break
    sleep 0.1
  done
fi

echo "SFTP: host=$HOST port=$PORT user=$SFTP_USER password=$SFTP_PASSWORD directory=$DIR host key=$(cat "$STATE/host_key.fingerprint")"
