# Sourced after the build: starts the stand-in server and points the program at it.
here="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
export CA_FILE="$(mktemp -d)/ca.pem" BROWSER_LOG="$(mktemp)"
python3 "$here/server.py" &
STUB_PID=$!
trap 'kill $STUB_PID 2>/dev/null' EXIT
for _ in $(seq 50); do [ -s "$CA_FILE" ] && break; sleep 0.1; done
export HTTPS_PROXY=http://127.0.0.1:8877 HTTP_PROXY=http://127.0.0.1:8877 SSL_CERT_FILE="$CA_FILE" PATH="$here/bin:$PATH"
