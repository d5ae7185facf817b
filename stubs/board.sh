#!/usr/bin/env bash
# Stand-in for the display board. socat runs it on the far end of a pseudo-terminal: it acknowledges
# each header WDPA, WDPB, WDPC or WDPD with <header>A, reads the data up to a newline or 64
# characters, acknowledges that too and writes "<header> <data>" to stderr; WDEND is written there
# as it is.
while IFS= read -r sHeader; do
    case "$sHeader" in
        WDP[ABCD])
            printf '%sA\r\n' "$sHeader"
            IFS= read -r -n 64 sData
            printf '%sA\r\n' "$sHeader"
            echo "$sHeader $sData" >&2
            ;;
        WDEND)
            echo "WDEND" >&2
            ;;
    esac
done
