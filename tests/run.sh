#!/usr/bin/env bash
# Builds RTGA, serves it on loopback with start.sh and tests it through HTTP, one session a
# browser would hold. Ends with the line "N passed, N failed".
set -u
cd "$(dirname "$0")/.."
export PORT=${PORT:-8090}
base=http://127.0.0.1:$PORT
log=$(mktemp)
setsid ./start.sh > "$log" 2>&1 &
server=$!
jar=$(mktemp)
trap 'kill -- -$server 2>/dev/null; rm -f "$jar" "$log"' EXIT
passed=0 failed=0

get() { curl -s -b "$jar" -c "$jar" -H "Accept-Language: ${2-en-US}" "$base/$1"; }
# Posts to URL $1 the hidden fields (view state, slider1, ...) of page $2, and the fields in $4...
post() {
    local url=$1 page=$2 lang=$3 args=() name
    shift 3
    while read -r input; do
        name=$(sed -n 's/.*name="\([^"]*\)".*/\1/p' <<< "$input")
        args+=(--data-urlencode "$name=$(sed -n 's/.*value="\([^"]*\)".*/\1/p' <<< "$input")")
    done < <(grep -o '<input[^>]*type="hidden"[^>]*>' <<< "$page")
    for field in "$@"; do args+=(--data-urlencode "$field"); done
    curl -s -b "$jar" -c "$jar" -H "Accept-Language: $lang" "${args[@]}" "$base/$url"
}
# The URL that a page's script opens in frame $1
opens() { grep -o "window.open('[^']*','$1')" | sed "s/window.open('\(.*\)','$1')/\1/"; }
param() { sed -n "s/.*[?&]$1=\([^&]*\).*/\1/p" <<< "$2"; }
box() { grep -o "value=\"[^\"]*\" name=\"$1\"" <<< "$2" | sed 's/value="\([^"]*\)".*/\1/'; }
within() { awk -v x="$1" -v lo="$2" -v hi="$3" 'BEGIN { exit !(x != "" && x >= lo && x <= hi) }'; }
check() {
    if eval "$2"; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL: $1"; fi
}

for _ in $(seq 180); do
    [[ $(get banner.aspx) == *Label1* ]] && break
    sleep 1
done

inputs=(TextBoxA=10 TextBoxB=5 TextBoxC=1 TextBoxKp=2 TextBoxMAXGEN=20 TextBoxMinKr=0.1 TextBoxMaxKr=20
        TextBoxMinTi=1 TextBoxMaxTi=20 TextBoxMinTd=1 TextBoxMaxTd=20 CheckBoxNoChromIn=on)

check "the start page is the frameset" '[[ $(get "") == *"src=\"banner.aspx\""*"name=\"contents\""*"name=\"main\""* ]]'
check "banner shows its title" '[[ $(get banner.aspx) == *">RTGA - PID controller tuning with a genetic algorithm<"* ]]'

form=$(get MainForm.aspx)
check "MainForm shows its labels" '[[ $form == *">Process Kp/((1+a*s)(1+b*s)(1+c*s))<"* && $form == *"value=\"Compute\""* ]]'

# Compute: the button opens DrawingForm, whose script opens the results and the chart.
reply=$(post MainForm.aspx "$form" en-US "${inputs[@]}" ButtonCalculeaza=Compute)
drawing=$(opens main <<< "$reply")
check "compute button opens DrawingForm and the English waiting page" \
    '[[ $reply == "<SCRIPT>"*"</SCRIPT>"* && $drawing == *"&inKr=0&inTi=0&inTd=0" && $(opens contents <<< "$reply") == PleaseWait_en.htm ]]'
reply=$(get "$drawing")
results=$(opens contents <<< "$reply")
chart=$(opens main <<< "$reply")
Kr=$(param Kr "$results") Ti=$(param Ti "$results") Td=$(param Td "$results")
check "compute returns gains within their bounds" \
    'within "$Kr" 0.1 20 && within "$Ti" 1 20 && within "$Td" 1 20 && [ -n "$(param tt "$results")" ] && [[ $chart == DrawingForm.aspx?draw=true* ]]'
check "the chart is a JPEG image" \
    '[ "$(curl -s -b "$jar" -H "Accept-Language: en-US" "$base/$chart" | head -c 3 | od -An -tx1 | tr -d " ")" = ffd8ff ]'

# Continue from the previous population: no generations, the same best individual.
reply=$(get "DrawingForm.aspx?a=10&b=5&c=1&Kp=2&MAXGEN=0&NoChromIn=false&CTt=7&minKr=0.1&minTi=1&minTd=1&maxKr=20&maxTi=20&maxTd=20&inKr=0&inTi=0&inTd=0")
again=$(opens contents <<< "$reply")
check "the previous population gives back its best gains" \
    '[ "$(param Kr "$again") $(param Ti "$again") $(param Td "$again")" = "$Kr $Ti $Td" ]'

page=$(get "$results")
check "MainForm shows the results" '[ "$(box TextBoxKr "$page")" = "$Kr" ] && [ "$(box TextBoxTt "$page")" = "$(param tt "$results")" ]'
slower=$(sed 's/tt=[^&]*/tt=1000/' <<< "$results")
page=$(get "$slower")
check "a second result shows its differences" \
    '[[ $page == *">+"*" s than the previous run<"* && $page == *">same as the previous run<"* ]]'

# Display: the Kessler gains in the boxes come back unchanged, with about 4.3% overshoot.
reply=$(post "$slower" "$page" en-US "${inputs[@]}" TextBoxKr=2.5 TextBoxTi=10 TextBoxTd=5 ButtonDisplay="Display response")
drawing=$(opens main <<< "$reply")
check "display button sends the gains in the boxes" '[[ $drawing == *"&inKr=2.5&inTi=10&inTd=5&"* ]]'
shown=$(get "$drawing" | opens contents)
check "display keeps the Kessler gains and their overshoot" \
    '[ "$(param Kr "$shown") $(param Ti "$shown") $(param Td "$shown")" = "2.5 10 5" ] && within "$(param suprareglaj "$shown")" 4.1 4.5'

# An empty box on a first run, and an empty gain box
display="DrawingForm.aspx?a=10&b=5&c=1&Kp=2&MAXGEN=0&NoChromIn=true&CTt=7&minKr=0.1&minTi=1&minTd=1&maxKr=20&maxTi=20&maxTd=20&inKr=2.5&inTi=10&inTd=5"
refused() { [[ $1 == *"<SCRIPT>alert('A value is not a valid number; nothing is computed.');</SCRIPT>"* && $1 != *window.open* ]]; }
check "a value that doesn't parse alerts and computes nothing" \
    'refused "$(curl -s -H "Accept-Language: en-US" "$base/${display/a=10/a=}")" && refused "$(get "${display/inKr=2.5/inKr=}")"'

check "a browser that names no language gets the pages and the English waiting page" \
    '[[ $(get banner.aspx "") == *">RTGA - PID controller"* && $(post MainForm.aspx "$(get MainForm.aspx "")" "" ButtonCalculeaza=Compute | opens contents) == PleaseWait_en.htm ]]'

# French browsers get the French waiting page; the boxes' values are URL-encoded.
form=$(get MainForm.aspx fr-FR)
reply=$(post MainForm.aspx "$form" fr-FR "TextBoxA=10&x" ButtonCalculeaza=Compute)
check "French compute opens the French waiting page with encoded values" \
    '[[ $(opens contents <<< "$reply") == PleaseWait_fr.htm && $(opens main <<< "$reply") == "DrawingForm.aspx?a=10%26x&"* ]]'

# Runs in one session, with long responses, free what each one used.
mono=$(pgrep -f "socket=tcp:127.0.0.1:$((PORT + 1))")
rss() { awk '/VmRSS/ { print $2 }' "/proc/$mono/status"; }
for _ in $(seq 10); do get "${display/c=1/c=0.01}" > /dev/null; done
before=$(rss)
for _ in $(seq 20); do get "${display/c=1/c=0.01}" > /dev/null; done
check "repeated runs don't grow the server's memory" '[ $(($(rss) - before)) -lt 60000 ]'

[ "$passed" -eq 0 ] && cat "$log"
echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ]
