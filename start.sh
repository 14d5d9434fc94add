#!/bin/bash
# Starts the example: MariaDB with the schema (stubs/MariaDb/db.sh), the translation service stand-in
# (stubs/TranslationService) and the site (site/, nginx + fastcgi-mono-server4), all on 127.0.0.1.
# Usage: ./start.sh [all|services|stop]   services = MariaDB and the translation service only (for the tests)
# Ports (settings): SITE_PORT (8080), SERVICE_PORT (5188), DB_PORT (3307; site/web.config and tests/TestSite.cs name it too), FCGI_PORT (9000)
set -e
REPO=$(cd "$(dirname "$0")" && pwd)
export DALDAVEL_RUN=${DALDAVEL_RUN:-$REPO/.run}
RUN=$DALDAVEL_RUN
SITE_PORT=${SITE_PORT:-8080} SERVICE_PORT=${SERVICE_PORT:-5188} FCGI_PORT=${FCGI_PORT:-9000}
mkdir -p "$RUN"
alive() { [ -f "$RUN/$1.pid" ] && kill -0 "$(cat "$RUN/$1.pid")" 2>/dev/null; }
stop() { if alive "$1"; then kill "$(cat "$RUN/$1.pid")"; rm -f "$RUN/$1.pid"; fi; }
wait_for() { for _ in $(seq 120); do case $(curl -s -o /dev/null -w "%{http_code}" "$1") in 000|502|503) sleep 0.5 ;; *) return 0 ;; esac; done; echo "not answering: $1" >&2; exit 1; }

services() {
  "$REPO/stubs/MariaDb/db.sh" start
  if ! alive service; then
    dotnet build -nologo -v q "$REPO/stubs/TranslationService/TranslationService.csproj" >/dev/null
    setsid dotnet "$REPO/stubs/TranslationService/bin/Debug/net10.0/TranslationService.dll" --urls "http://127.0.0.1:$SERVICE_PORT" \
      </dev/null >"$RUN/service.log" 2>&1 &
    echo $! > "$RUN/service.pid"
  fi
  wait_for "http://127.0.0.1:$SERVICE_PORT/projects/options"
}

site() {
  dotnet build -nologo -v q "$REPO/site/Site.csproj" >/dev/null
  if ! alive fastcgi; then
    setsid fastcgi-mono-server4 /applications=/:"$REPO/site" /socket=tcp:127.0.0.1:$FCGI_PORT </dev/null >"$RUN/fastcgi.log" 2>&1 &
    echo $! > "$RUN/fastcgi.pid"
  fi
  if ! alive nginx; then
    mkdir -p "$RUN/nginx"
    cat > "$RUN/nginx/nginx.conf" <<CONF
daemon off; pid $RUN/nginx/nginx.pid; error_log $RUN/nginx/error.log;
events {}
http {
  access_log off; client_body_temp_path $RUN/nginx; fastcgi_temp_path $RUN/nginx; proxy_temp_path $RUN/nginx;
  uwsgi_temp_path $RUN/nginx; scgi_temp_path $RUN/nginx; fastcgi_read_timeout 300;
  server {
    listen 127.0.0.1:$SITE_PORT; root $REPO/site;
    location / { include /etc/nginx/fastcgi_params; fastcgi_param PATH_INFO ""; fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name; fastcgi_pass 127.0.0.1:$FCGI_PORT; }
  }
}
CONF
    setsid nginx -c "$RUN/nginx/nginx.conf" </dev/null >"$RUN/nginx.log" 2>&1 &
    echo $! > "$RUN/nginx.pid"
  fi
  wait_for "http://127.0.0.1:$SITE_PORT/"
}

case "${1:-all}" in
  services) services ;;
  all)
    services; site
    echo "Site: http://127.0.0.1:$SITE_PORT/ (shell page with the DALDAVEL menu; /Jobs scheduled jobs; /Content content)"
    echo "Translation service stand-in: Base URL http://127.0.0.1:$SERVICE_PORT"
    grep -A4 '"Account"' "$REPO/stubs/TranslationService/appsettings.json" | tail -4 | sed 's/^ */  /'
    echo "Stop everything with: ./start.sh stop" ;;
  stop) stop nginx; stop fastcgi; stop service; "$REPO/stubs/MariaDb/db.sh" stop ;;
  *) echo "usage: $0 [all|services|stop]" >&2; exit 2 ;;
esac
