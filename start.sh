#!/bin/sh
# Builds and starts the site on http://127.0.0.1:$PORT/ (8080 unless set): nginx passes every
# request to fastcgi-mono-server4, which stands in for IIS. The SQLite database lives in
# $P4G_DATA (src/App_Data unless set) and is made from src/App_Data/schema.sql when missing.
set -e
cd "$(dirname "$0")"
HERE=$(pwd)
PORT=${PORT:-8080}
RUN=${RUN_DIR:-$HERE/.run/$PORT}
export P4G_DATA="${P4G_DATA:-$HERE/src/App_Data}"
mkdir -p "$RUN/tmp" "$P4G_DATA"
dotnet build src -nologo -v q
[ -f "$P4G_DATA/projects4geeks.db" ] || sqlite3 "$P4G_DATA/projects4geeks.db" < src/App_Data/schema.sql
cat > "$RUN/nginx.conf" <<CONF
daemon off;
pid $RUN/nginx.pid;
error_log $RUN/nginx.log;
events {}
http {
    access_log off;
    client_body_temp_path $RUN/tmp;
    client_max_body_size 20m;
    server {
        listen 127.0.0.1:$PORT;
        root $HERE/src;
        location ~* ^/App_Data { return 404; }
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass 127.0.0.1:$((PORT + 1));
        }
    }
}
CONF
TMPDIR="$RUN/tmp" fastcgi-mono-server4 /applications=/:"$HERE/src" /socket=tcp:127.0.0.1:$((PORT + 1)) &
echo "Open http://127.0.0.1:$PORT/"
exec nginx -c "$RUN/nginx.conf"
