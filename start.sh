#!/usr/bin/env bash
# Builds SiteProjects and starts it with its stand-ins on this machine: the mail server (aiosmtpd, Maildir
# out/mail), the directory (slapd), the Mono FastCGI server with the SharePoint stand-in, and nginx.
# Prints the site's address. PORT sets its port (8080).
set -eu
cd "$(dirname "$0")"
top=$(pwd)
port=${PORT:-8080}
run=$top/out/run
for pid in "$run"/*.pid; do [ -f "$pid" ] && kill "$(cat "$pid")" 2>/dev/null || true; done
sleep 1
rm -rf "$run" "$top/out/mail" && mkdir -p "$run/ldap"
grep -q "contoso.com" /etc/hosts || echo "127.0.0.1 contoso.com" >> /etc/hosts

dotnet build src -nologo -v q >"$run/build.log" 2>&1 || { cat "$run/build.log"; exit 1; }

setsid /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:2525 -c aiosmtpd.handlers.Mailbox "$top/out/mail" >"$run/smtp.log" 2>&1 &
echo $! >"$run/smtp.pid"

sed "s#@DIR@#$run#g; s#@STUBS@#$top/stubs#g" stubs/ldap/slapd.conf >"$run/slapd.conf"
slapadd -f "$run/slapd.conf" -l stubs/ldap/users.ldif >"$run/slapd.log" 2>&1
slapd -f "$run/slapd.conf" -h "ldap://127.0.0.1:389/" >>"$run/slapd.log" 2>&1

setsid fastcgi-mono-server4 /applications=/:"$top/out/site" /socket=tcp:127.0.0.1:9000 >"$run/fastcgi.log" 2>&1 &
echo $! >"$run/fastcgi.pid"

sed "s#@DIR@#$run#g; s#@SITE@#$top/out/site#g; s#@PORT@#$port#g; s#@FCGI@#9000#g" stubs/nginx.conf >"$run/nginx.conf"
nginx -c "$run/nginx.conf"

for i in $(seq 60); do
  code=$(curl -s -o /dev/null -w '%{http_code}' -u alice: "http://127.0.0.1:$port/default.aspx" || true)
  [ "$code" = 200 ] && break
  sleep 2
done
echo "SiteProjects: http://127.0.0.1:$port/ (sign in with a seeded account, e.g. alice, and any password)"
