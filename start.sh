#!/usr/bin/env bash
# Builds the service, then starts MariaDB (with db/schema.sql), fastcgi-mono-server4 serving src/
# and nginx in front of it, all on 127.0.0.1. Pids and logs go to run/.
set -e
cd "$(dirname "$0")"
top=$PWD run=$PWD/run
mkdir -p "$run"
dotnet build src -v q -nologo

[ -d "$run/db" ] || mariadb-install-db --auth-root-authentication-method=normal --user=root --datadir="$run/db" > "$run/db-install.log" 2>&1
mariadbd --user=root --datadir="$run/db" --socket="$run/mysqld.sock" --pid-file="$run/mysqld.pid" \
    --bind-address=127.0.0.1 --port=3310 --log-error="$run/mysqld.log" 2> /dev/null &
for i in $(seq 60); do [ -S "$run/mysqld.sock" ] && break; sleep 1; done
mariadb -S "$run/mysqld.sock" -u root < db/schema.sql

fastcgi-mono-server4 /applications=/:"$top/src" /socket=tcp:127.0.0.1:9090 > "$run/fastcgi.log" 2>&1 &
echo $! > "$run/fastcgi.pid"

cat > "$run/nginx.conf" <<CONF
pid $run/nginx.pid;
error_log $run/nginx.log;
events {}
http {
    access_log off;
    server {
        listen 127.0.0.1:8090;
        root $top/src;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:9090;
        }
    }
}
CONF
nginx -p "$run" -c "$run/nginx.conf"

url=http://127.0.0.1:8090/Service1.svc
for i in $(seq 90); do curl -sf -o /dev/null "$url" && break; sleep 1; done
curl -sf -o /dev/null "$url" || { echo "Service1.svc does not answer; see run/" >&2; exit 1; }
echo "Service1.svc serves at $url"
