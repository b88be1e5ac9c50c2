#!/usr/bin/env bash
# テスト・動作確認用のホストを 127.0.0.1 に起動する（.ci/run と README の起動手順で使う）。
#   SMTP   : aiosmtpd（受信したメールは $HOSTS_DIR/maildir/new/ に保存）   127.0.0.1:10025
#   POP3   : dovecot（POP before SMTP 用、利用者 shop / パスワード secret）  127.0.0.1:10110
#   Webサービスの代替 : stubs/service/service.py（http_proxy として使う）   127.0.0.1:18080
# 使い方: bash hosts.sh [start|stop]
set -eu
HOSTS_DIR=${HOSTS_DIR:-/tmp/valtavex-hosts}
here=$(cd "$(dirname "$0")" && pwd)

stop() {
  for f in "$HOSTS_DIR"/*.pid; do
    [ -e "$f" ] && kill "$(cat "$f")" 2>/dev/null || true
    rm -f "$f"
  done
  [ -f "$HOSTS_DIR/dovecot/dovecot.conf" ] && dovecot -c "$HOSTS_DIR/dovecot/dovecot.conf" stop 2>/dev/null || true
  sleep 1
}

wait_port() {
  for _ in $(seq 50); do
    (echo > "/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0
    sleep 0.2
  done
  echo "port $1 did not open" >&2; return 1
}

stop
[ "${1:-start}" = stop ] && exit 0
rm -rf "$HOSTS_DIR"
mkdir -p "$HOSTS_DIR/dovecot/home/shop" "$HOSTS_DIR/service"

# SMTP
/usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:10025 -c aiosmtpd.handlers.Mailbox "$HOSTS_DIR/maildir" \
  > "$HOSTS_DIR/smtp.log" 2>&1 &
echo $! > "$HOSTS_DIR/smtp.pid"

# POP3
d="$HOSTS_DIR/dovecot"
echo 'shop:{PLAIN}secret' > "$d/passwd"
chown -R dovecot:dovecot "$d/home"
cat > "$d/dovecot.conf" <<CONF
protocols = pop3
listen = 127.0.0.1
base_dir = $d/run
state_dir = $d/state
log_path = $d/dovecot.log
ssl = no
disable_plaintext_auth = no
default_internal_user = dovecot
default_login_user = dovenull
first_valid_uid = 100
mail_location = maildir:~/Maildir
service pop3-login {
  chroot =
  inet_listener pop3 {
    address = 127.0.0.1
    port = 10110
  }
}
service anvil {
  chroot =
}
passdb {
  driver = passwd-file
  args = scheme=PLAIN $d/passwd
}
userdb {
  driver = static
  args = uid=dovecot gid=dovecot home=$d/home/%u
}
CONF
dovecot -c "$d/dovecot.conf"

# Webサービスの代替
/usr/bin/python3 "$here/stubs/service/service.py" 18080 "$HOSTS_DIR/service" > "$HOSTS_DIR/service.log" 2>&1 &
echo $! > "$HOSTS_DIR/service.pid"

wait_port 10025
wait_port 10110
wait_port 18080
